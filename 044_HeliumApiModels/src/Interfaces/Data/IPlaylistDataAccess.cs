/*
 * Stores playlists, playlist folders and the play queue. Playlists and folders form a tree, where
 * folder-scoped reads and moves take a nullable folder id and adds return the new id. The play
 * queue is read as a Playlist but cleared and replaced through its own calls.
 */
using Helium.Api.Models.Entities;
using System.Collections.Generic;

namespace Helium.Api.Models.Interfaces.Data;

public interface IPlaylistDataAccess
{
	Playlist GetPlayQueue();

	PlaylistFolder GetFolder(int folderId);

	IEnumerable<Playlist> GetByFolder(int? folderId = null);

	IEnumerable<Playlist> GetPlaylistsSharedWithMe();

    IEnumerable<Playlist> GetAll();

    Playlist Get(int playlistId);

    IEnumerable<PlaylistFolder> GetFoldersByParent(int? parentId = null);

    int AddPlaylist(string name, int? folderId, string comment, bool shared);

    /// <summary>
    /// Takes the whole track id collection, unlike AddTracks, which takes a list of ids and the
    /// playlist id in reverse order.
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
}
