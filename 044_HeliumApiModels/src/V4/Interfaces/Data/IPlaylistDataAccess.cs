/*
 * Declares storage for playlists, the play queue and nested playlist folders. GetByFolder and
 * GetFoldersByParent accept a null folder or parent id, and null is their default. Move and
 * MoveFolder also take nullable destination ids. AddPlaylist and AddFolder return an integer.
 */
using Helium.Api.Models.Entities;
using Helium.Api.Models.V4.Entities;

namespace Helium.Api.Models.V4.Interfaces.Data;

public interface IPlaylistDataAccess
{
    Playlist GetPlayQueue();

    PlaylistFolder GetFolder(int folderId);

    IEnumerable<Playlist> GetByFolder(int? folderId = null);

    IEnumerable<Playlist> GetPlaylistsSharedWithMe();

    IEnumerable<PlaylistFolder> GetFoldersByParent(int? parentId = null);

    int AddPlaylist(string name, int? folderId, string comment, bool shared);

    /// <summary>
    /// Takes the whole track id collection, unlike AddTracks, which takes a list together with the
    /// playlist id.
    /// </summary>
    void UpdatePlaylist(int playlistId, ICollection<int> trackIds);

    int AddFolder(string name, int? folderId);

    void Delete(int playlistId);

    void Clear(int playlistId);

    void Update(int id, string name, bool shared);

    void DeleteFolder(int folderId);

    void RenameFolder(int id, string name);

    void AddTracks(List<int> trackIds, int playlistId);

    void Move(int playlistId, int? folderId);

    void MoveFolder(int sourceFolderId, int? destinationFolderId);

    void ClearPlayQueue();

    void UpdatePlayQueue(List<PlayQueueEntry> playQueueEntries);

    IEnumerable<Playlist> GetAll();

    Playlist Get(int playlistId);
}
