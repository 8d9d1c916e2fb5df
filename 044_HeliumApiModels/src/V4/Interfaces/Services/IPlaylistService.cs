/*
 * Declares playlist operations for the API with the same operations as IPlaylistDataAccess, but
 * exchanging view models and request objects. Add returns the new Playlist, AddFolder returns a
 * PlaylistFolderViewModel, and Update and RenameFolder each take a PlaylistRequest. GetByFolder,
 * Move and MoveFolder accept nullable folder ids.
 */
using Helium.Api.Models.Entities;
using Helium.Api.Models.V4.Entities;
using Helium.Api.Models.Entities.Request;
using Helium.Api.Models.V4.ViewModels;

namespace Helium.Api.Models.V4.Interfaces.Services;

public interface IPlaylistService
{
    PlaylistFolderViewModel GetByFolder(int? folderId = null);

    /// <summary>
    /// Takes the full track id collection, matching the data layer's UpdatePlaylist signature.
    /// </summary>
    void UpdatePlaylist(int playlistId, ICollection<int> tracks);

    Playlist Add(NewPlaylistOrFolderRequest newPlaylistOrFolderRequest);

    PlaylistFolderViewModel AddFolder(NewPlaylistOrFolderRequest folderOrFolderRequest);

    void Delete(int playlistId);

    void Update(PlaylistRequest playlistRequest);

    void DeleteFolder(int folderId);

    void RenameFolder(PlaylistRequest folder);

    void AddTracks(List<int> trackIds, int playlistId);

    void Move(int playlistId, int? folderId);

    void MoveFolder(int sourceFolderId, int? destinationFolderId);

    void Clear(int playlistId);

    /// <summary>
    /// Takes PlayQueueEntry items, the same type that IPlaylistDataAccess.UpdatePlayQueue takes.
    /// </summary>
    void UpdatePlayQueue(List<PlayQueueEntry> tracks);

    PlaylistViewModel GetPlayQueue();

    void ClearPlayQueue();

    PlaylistFolderViewModel GetPlaylistsSharedWithMe();

    IEnumerable<Playlist> GetAll();

    PlaylistViewModel Get(int id);
}
