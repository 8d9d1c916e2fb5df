/*
 * Declares the playlist operations of the business layer. These cover reading playlists, folders
 * and their tracks; creating, renaming, moving and deleting playlists and folders; adding tracks;
 * and smart playlists kept as a stored definition. Most reads come in async form, with a few sync
 * members beside them.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Helium.Abstractions.Types;
using Helium.App.Models.Types;

namespace Helium.Business.Interfaces
{
    /// <summary>
    /// Playlists and smart playlists of the active user, as the desktop's playlist pages, dialogs and tools use them.
    /// </summary>
    public interface IPlaylistBusiness
    {
        List<HeliumPlaylist> GetPlaylists();
        Task<List<HeliumPlaylist>> GetPlaylistsAsync();
        Task<List<HeliumPlaylistFolder>> GetPlaylistFoldersAsync();
        Task<HeliumPlaylist> GetPlaylistByIdAsync(int id);
        Task<HeliumPlaylistFolder> GetFolderByIdAsync(int folderId);
        Task<int> GetPlaylistFolderByPlaylistIdAsync(int id);
        string GetPlaylistFolderNameById(int folderId);

        /// <summary>
        /// The cached tracks of the playlist in its stored order; clone hands out copies.
        /// </summary>
        Task<List<HeliumTrack>> GetTracksForPlaylistAsync(int playlistId, bool clone = true);
        Task<List<string>> GetKeysForPlaylistAsync(int playlistId);
        Task<List<PlaylistLookup>> GetAllPlaylistLookupsAsync();

        /// <summary>
        /// The defaults of -1 for parentFolder and false for shared apply only to calls made
        /// through this interface, because the implementing method declares none. The int result is
        /// whatever the repository's CreatePlaylist returns.
        /// </summary>
        int CreatePlaylist(string name, int parentFolder = -1, bool shared = false);
        void CreateFolder(string name, int parentFolder);
        void DeleteFolder(int folderId);
        void DeletePlaylist(int playlistId);
        void RenamePlaylistFolder(int folderId, string name);
        void RenamePlaylist(int playlistId, string name);
        List<string> GetFoldersInFolder(int folderId);
        List<string> GetPlaylistNamesInFolder(int folderId);
        Task<bool> AddTracksToPlaylistAsync(int playlistId, List<HeliumTrack> tracks);
        void AddTracksFromDetailIds(int playlistId, List<int> detailIds, bool newConnection = false);
        void MovePlaylistToFolder(int playlistId, int folderId);

        /// <summary>
        /// data is the definition text. GetSmartPlaylistByIdAsync reads that definition back by
        /// deserialising it as JSON into a SmartPlaylistContainer.
        /// </summary>
        void CreateSmartPlaylist(string name, string data, int folderId);
        Task<List<HeliumPlaylist>> GetSmartPlaylistsAsync();
        Task<List<HeliumPlaylistFolder>> GetSmartPlaylistFoldersAsync();
        Task<List<string>> GetSmartPlaylistNamesInFolderAsync(int folderId);
        Task<SmartPlaylistContainer> GetSmartPlaylistByIdAsync(int id);
    }
}
