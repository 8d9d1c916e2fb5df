/*
 * Declares the playlist contract as two parallel families. The first is ordinary playlists and
 * their folders. The second is smart playlists together with the folder members named with Smp.
 * Tracks reach ordinary playlists as HeliumTrack objects or detail ids, while smart playlist
 * create and update calls pass their content as a string.
 */
using Helium.App.Models.Types;
using Helium.Models;
using System.Collections.Generic;

namespace Helium.Dal.Interfaces
{
    public interface IPlaylistDal
    {
        List<HeliumPlaylist> GetPlaylists();
        List<HeliumPlaylistFolder> GetPlaylistFolders();
        List<int> GetTrackIdsForPlaylist(int playlistId);
        int CreatePlaylist(string name, int parentFolder);
        void AddTracksToPlaylist(int playlistId, List<HeliumTrack> tracks);
        void CreateFolder(string name, int parentFolder);
        void DeleteFolder(int folderId);
        void DeletePlaylist(int playlistId);
        List<string> GetFoldersInFolder(int folderId);
        void RenamePlaylistFolder(int folderId, string name);
        List<string> GetPlaylistNamesInFolder(int folderId);
        void RenamePlaylist(int playlistId, string name);
        /// <summary>
        /// Takes a parameter named orderId. RemoveFileFromPlaylist further down takes a detail id
        /// instead.
        /// </summary>
        void RemoveFromPlaylist(int playlistId, int orderId);
        /// <summary>
        /// newConnection has no default, so every caller must state it explicitly. The same holds
        /// for AddTracksFromDetailIds.
        /// </summary>
        void ClearPlaylist(int playlistId, bool newConnection);
        void AddTracksFromDetailIds(int playlistId, List<int> detailIds, bool newConnection);
        List<HeliumPlaylist> GetSmartPlaylists();
        void CreateSmartPlaylist(string name, string data, int folderId);
        void UpdateSmartPlaylist(int id, string data);
        List<HeliumPlaylistFolder> GetSmartPlaylistFolders();
        string GetSmartPlaylistById(int id);
        List<string> GetSmpFoldersInFolder(int folderId);
        void CreateSmpFolder(string name, int parentFolder);
        void DeleteSmpFolder(int folderId);
        void DeleteSmartPlaylist(int playlistId);
        void RenameSmartPlaylistFolder(int folderId, string name);
        List<string> GetSmartPlaylistNamesInFolder(int folderId);
        void RenameSmartPlaylist(int playlistId, string name);
        /// <summary>
        /// Ordinary and smart playlists each get their own Paste and Cut methods, and all four take
        /// a playlist id and a folder id.
        /// </summary>
        void PastePlaylist(int playlistId, int folderId);
        void CutPlaylist(int playlistId, int folderId);
        void PasteSmartPlaylist(int playlistId, int folderId);
        void CutSmartPlaylist(int playlistId, int folderId);
        string GetSmartPlaylistNameById(int id);
        bool SmartPlaylistExists(int id);
        int GetPlaylistIdByAttributes(string name, int folderId);
        void ShufflePlaylist(int playlistId);
        /// <summary>
        /// includeNowPlaying has no default value, so each call must supply it.
        /// </summary>
        List<PlaylistContainer> PlaylistsForItem(int detailId, bool includeNowPlaying);
        void RemoveFileFromPlaylist(int playlistId, int detailid);
        void RemoveDuplicates(int playlistId);
        int ItemsInPlaylist(int playlistId);
        string GetPlaylistFolderNameById(int folderId);
        string GetSmpFolderNameById(int folderId);
    }
}
