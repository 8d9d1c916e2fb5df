/*
 * Declares playlist and smart playlist storage: folders, renaming, cut and paste between folders,
 * ordering and membership queries. Four reads come as Sync and Async pairs, and smart playlists
 * are created, updated and read back as a single string of data. Regular playlist entries come
 * back as IdAddedDateHolder lists, the same type that UpdatePlaylistFromTracksAsync and
 * UpdatePlaylistWithFallback accept.
 */
using Helium.App.Models.Classes;
using Helium.App.Models.Types;

namespace Helium.App.Dal.Interfaces;

public interface IPlaylistDal
{
    List<HeliumPlaylist> GetPlaylistsSync();
    Task<List<HeliumPlaylist>> GetPlaylistsAsync();
    Task<List<HeliumPlaylistFolder>> GetPlaylistFoldersAsync();
    List<HeliumPlaylistFolder> GetPlaylistFoldersSync();
    Task<List<IdAddedDateHolder>> GetTrackIdsForPlaylistAsync(int playlistId);
    /// <summary>
    /// Returns an int, while CreateFolder returns nothing; shared is set here at creation and can
    /// later be changed through SharePlaylist.
    /// </summary>
    int CreatePlaylist(string name, int parentFolder, bool shared);
    /// <summary>
    /// Returns a bool, unlike InsertTracksToPlaylistAsync, which takes a position and returns only
    /// a Task.
    /// </summary>
    Task<bool> AddTracksToPlaylistAsync(int playlistId, List<HeliumTrack> tracks);
    void CreateFolder(string name, int parentFolder);
    Task DeleteFolderAsync(int folderId);
    void DeletePlaylist(int playlistId);
    Task<List<string>> GetFoldersInFolderAsync(int folderId);
    void RenamePlaylistFolder(int folderId, string name);
    Task<List<string>> GetPlaylistNamesInFolderAsync(int folderId);
    void RenamePlaylist(int playlistId, string name);
    /// <summary>
    /// Takes an orderId rather than the detail id that RemoveFileFromPlaylistAsync takes.
    /// </summary>
    void RemoveFromPlaylist(int playlistId, int orderId);
    void ClearPlaylist(int playlistId);
    void AddTracksFromDetailIds(int playlistId, List<int> detailIds);
    Task<List<HeliumPlaylist>> GetSmartPlaylistsAsync();
    Task<List<HeliumPlaylistFolder>> GetSmartPlaylistFoldersAsync();
    List<HeliumPlaylist> GetSmartPlaylistsSync();
    List<HeliumPlaylistFolder> GetSmartPlaylistFoldersSync();
    /// <summary>
    /// The smart playlist definition goes in as a string, and GetSmartPlaylistByIdAsync returns it
    /// as a string.
    /// </summary>
    void CreateSmartPlaylist(string name, string data, int folderId);
    void UpdateSmartPlaylist(int id, string data);
    Task<string> GetSmartPlaylistByIdAsync(int id);
    Task<List<string>> GetSmpFoldersInFolderAsync(int folderId);
    void CreateSmpFolder(string name, int parentFolder);
    Task DeleteSmpFolderAsync(int folderId);
    void DeleteSmartPlaylist(int playlistId);
    void RenameSmartPlaylistFolder(int folderId, string name);
    Task<List<string>> GetSmartPlaylistNamesInFolderAsync(int folderId);
    void RenameSmartPlaylist(int playlistId, string name);
    /// <summary>
    /// Paste is async for regular playlists but synchronous for smart playlists, while both cut
    /// methods are synchronous.
    /// </summary>
    Task PastePlaylistAsync(int playlistId, int folderId);
    void CutPlaylist(int playlistId, int folderId);
    void PasteSmartPlaylist(int playlistId, int folderId);
    void CutSmartPlaylist(int playlistId, int folderId);
    Task<string> GetSmartPlaylistNameByIdAsync(int playlistId);
    Task<bool> SmartPlaylistExistsAsync(int playlistId);
    int GetPlaylistIdByAttributes(string name, int folderId);
    Task ShufflePlaylistAsync(int playlistId);
    Task SortByBpmAsync(int playlistId);
    /// <summary>
    /// Takes one detail id and an includeNowPlaying flag, and returns a list of PlaylistContainer.
    /// </summary>
    Task<List<PlaylistContainer>> PlaylistsForItemAsync(int detailId, bool includeNowPlaying);
    Task RemoveFileFromPlaylistAsync(int playlistId, int detailid);
    Task RemoveDuplicatesAsync(int playlistId);
    int ItemsInPlaylist(int playlistId);
    string GetPlaylistFolderNameById(int folderId);
    string GetSmpFolderNameById(int folderId);
    void LockPlaylist(int playlistId, bool isLocked);
    void SharePlaylist(int playlistId, bool isShared);
    /// <summary>
    /// Takes a starting key as text and a ramping flag, and returns a HarmonicMixResultHolder.
    /// </summary>
    Task<HarmonicMixResultHolder> KeyMixAsync(int playlistId, string startKey, bool ramping);
    Task<int> GetPlaylistFolderByPlaylistIdAsync(int id);
    Task<HeliumPlaylist> GetPlaylistByIdAsync(int id);
    Task<List<string>> GetKeysForPlaylistAsync(int playlistId);
    void MovePlaylistToFolder(int playlistId, int folderId);
    Task InsertTracksToPlaylistAsync(int playlistId, List<HeliumTrack> tracks, int position);
    Task UpdatePlaylistFromTracksAsync(int playlistId, List<IdAddedDateHolder> trackIds);
    void ShareSmartPlaylist(int playlistId, bool isShared);
    /// <summary>
    /// Returns a bool, unlike the async UpdatePlaylistFromTracksAsync, which takes the same
    /// IdAddedDateHolder list.
    /// </summary>
    bool UpdatePlaylistWithFallback(int playlistId, List<IdAddedDateHolder> tracks);
    /// <summary>
    /// Maps each int key to a HashSet of ints, so duplicate values under one key collapse into one.
    /// </summary>
    Task<Dictionary<int, HashSet<int>>> GetAllEntriesAsync();
    Task<List<PlaylistLookup>> GetAllPlaylistLookupsAsync();
}
