using Helium.Api.Models.Entities;
using Helium.Api.Models.ViewModels;

namespace Helium.Api.Models.Interfaces.Services;

/// <summary>
/// Smart playlists are read-only here. Their tracks come from ITrackService.GetBySmartPlaylist.
/// </summary>
public interface ISmartPlaylistService
{
    SmartPlaylistFolderViewModel GetByFolder(int? folderId = default);
    IEnumerable<SmartPlaylist> GetAll();
    Task<SmartPlaylist> Get(int id);

    /// <summary>
    /// Stores a new smart playlist with the given rules and returns it with its id.
    /// </summary>
    SmartPlaylist Create(string name, Helium.Abstractions.Types.SmartPlaylistContainer filter);
}
