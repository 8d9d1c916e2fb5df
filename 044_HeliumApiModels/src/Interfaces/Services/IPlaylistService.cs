/*
 * Declares synchronous management of playlists, playlist folders and the play queue. It covers
 * browsing by folder, where the folder id defaults to null, along with creation, renaming, moving,
 * deletion, track updates and shared playlists.
 */
using Helium.Api.Models.Entities;
using Helium.Api.Models.Entities.Request;
using Helium.Api.Models.ViewModels;

namespace Helium.Api.Models.Interfaces.Services;

public interface IPlaylistService
{
    PlaylistFolderViewModel GetByFolder(int? folderId = default);
    void UpdatePlaylist(int playlistId, ICollection<int> tracks);
    Playlist Add(NewPlaylistOrFolderRequest newPlaylistOrFolderRequest);
    PlaylistFolderViewModel AddFolder(NewPlaylistOrFolderRequest folderOrFolderRequest);
    void Delete(int playlistId);
    void Update(PlaylistRequest playlistRequest);
    void DeleteFolder(int folderId);
    void RenameFolder(PlaylistRequest folder);
    void AddTracks(List<int> trackIds, int playlistId);
    /// <summary>
    /// A null destination folder id is accepted both here and by MoveFolder.
    /// </summary>
    void Move(int playlistId, int? folderId);
    void MoveFolder(int sourceFolderId, int? destinationFolderId);
    void Clear(int playlistId);
    void UpdatePlayQueue(List<PlayQueueEntry> tracks);
    PlaylistViewModel GetPlayQueue();
    void ClearPlayQueue();
    PlaylistFolderViewModel GetPlaylistsSharedWithMe();
    IEnumerable<Playlist> GetAll();
    PlaylistViewModel Get(int id);
}
