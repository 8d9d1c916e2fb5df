/*
 * Declares smart playlist browsing by an optional folder, listing, and asynchronous retrieval of
 * one by id.
 */
using Helium.Api.Models.Entities;
using Helium.Api.Models.V4.Entities;
using Helium.Api.Models.V4.ViewModels;

namespace Helium.Api.Models.V4.Interfaces.Services;

public interface ISmartPlaylistService
{
    SmartPlaylistFolderViewModel GetByFolder(int? folderId = null);

    IEnumerable<SmartPlaylist> GetAll();

    Task<SmartPlaylist> Get(int id);
}
