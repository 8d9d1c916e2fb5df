/*
 * Declares every operation a script can ask the host to perform: library lookups, album
 * collections, playlists, player control, tag and picture editing, audio analysis, settings,
 * dialogs, SQL and HTTP fetches. All data passes as NeonScripting model types, strings, numbers or
 * native handles. Many operations come in families: a blocking method, a Task-returning Async
 * method, sometimes a Sync-suffixed twin, and an older member marked Obsolete that points callers
 * to the async form. The interface fixes only signatures, optional-parameter defaults and
 * nullability; ordering and side effects belong to whatever class implements it.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using NeonScripting.Models;

namespace NeonScripting;

public interface INeonRemoteCalls
{
    #region Album Collections
    void RemoveAlbumsFromCollection(IEnumerable<NeonScriptAlbum> albums, NeonScriptAlbumCollection collection);
    void RemoveAlbumFromCollection(NeonScriptAlbum album, NeonScriptAlbumCollection collection);
    void AddAlbumsToCollection(IEnumerable<NeonScriptAlbum> albums, NeonScriptAlbumCollection collection);
    void AddAlbumToCollection(NeonScriptAlbum album, NeonScriptAlbumCollection collection);
    /// <summary>
    /// Only adding to a collection has Task-returning forms; both removal members are synchronous
    /// only.
    /// </summary>
    Task AddAlbumsToCollectionAsync(IEnumerable<NeonScriptAlbum> albums, NeonScriptAlbumCollection collection);
    Task AddAlbumToCollectionAsync(NeonScriptAlbum album, NeonScriptAlbumCollection collection);
    /// <summary>
    /// Collections are exposed both as an IEnumerable property and as a List-returning method, and
    /// only the List form gives the caller Count and index access.
    /// </summary>
    IEnumerable<NeonScriptAlbumCollection> AlbumCollections { get; }
    List<NeonScriptAlbumCollection> GetAlbumCollections();
    #endregion Album Collections

    #region Albums

    IEnumerable<NeonScriptTrack> TracksInAlbum(NeonScriptAlbum album);
    /// <summary>
    /// The return type is nullable, so callers must check for null before reading the album.
    /// </summary>
    NeonScriptAlbum? AlbumById(int albumId);
    void SetAlbumAsFavourite(NeonScriptAlbum album, bool isFavourite);
    #endregion Albums

    #region Artists

    /// <summary>
    /// Both artist lookups return nullable results, so each call needs a null check.
    /// </summary>
    NeonScriptArtist? ArtistByName(string artist);
    NeonScriptArtist? ArtistById(int artistId);
    IEnumerable<NeonScriptTrack> TracksForArtist(NeonScriptArtist artist);
    Task<IEnumerable<NeonScriptTrack>> TracksForArtistAsync(NeonScriptArtist artist);
    /// <summary>
    /// CommitAllChanges has three overloads: this Task-returning batch of artists, the void single
    /// artist below, and a Task-returning batch of tracks under Audio Encoding; the compiler picks
    /// one by argument type.
    /// </summary>
    Task CommitAllChanges(IEnumerable<NeonScriptArtist> artists);
    void CommitAllChanges(NeonScriptArtist artist);
    void SetArtistAsFavourite(NeonScriptArtist artist, bool isFavourite);

    #endregion Artists

    #region Database Operations
    void ImportAlbumReviewsFromHelium11();
    #endregion Database Operations

    #region Utilities
    void Log(string message);
    void Error(string message);
    string RatingToString(int rating);
    string HtmlEncode(string inData);
    string Capitalize(string value, int mode);
    string StringReplaceCaseInsensitive(string data, string replace, string with);
    #endregion Utilities

    #region Audio Metadata

    string CalculateMusicKey(string filename);
    string CalculateAcoustId(string filename);
    int CalculateBpm(string filename);
    (float Bpm, float Temperature) CalculateBpmAndTemperature(string filename, float existingBpm = 0);
    /// <summary>
    /// Overloaded on a single filename or a sequence of tracks.
    /// </summary>
    void CalculateAlbumGain(string filename);
    void CalculateAlbumGain(IEnumerable<NeonScriptTrack> tracks);
    void CalculateTrackGain(string filename);

    #endregion Audio Metadata

    #region API
    /// <summary>
    /// Three ways to run a script: this obsolete void member, RunScriptAsync whose Task the caller
    /// can await, and the void RunScriptSync.
    /// </summary>
    [Obsolete("Use async")] void RunScript(string filename, IEnumerable<NeonScriptTrack> tracks);
    Task RunScriptAsync(string filename, IEnumerable<NeonScriptTrack> tracks);
    void RunScriptSync(string filename, IEnumerable<NeonScriptTrack> tracks);

    bool HasPendingJobs();
    /// <summary>
    /// agent and authorization are optional and default to empty strings in both the async and
    /// blocking forms.
    /// </summary>
    Task<string> FetchAsync(string url, string agent = "", string authorization="");
    string Fetch(string url, string agent = "", string authorization = "");
    /// <summary>
    /// ExecSql returns nothing, while GetDataReader hands back results as a NeonDataReader whose
    /// rows hold untyped object fields that the caller must cast.
    /// </summary>
    void ExecSql(string sql);
    NeonDataReader GetDataReader(string sql);
    void ExportDatabaseToItunes();
    IEnumerable<string> SelectFilesFromDialog();
    string OpenFile(string title, string filter = "", string defaultExt = "");
    void ShowMessage(string message);
    string InputDialog(string title, string defaultText = "");
    /// <summary>
    /// selectedIndex defaults to -1, below any valid list index; this form returns the chosen
    /// string and the next returns its index.
    /// </summary>
    string SelectItemFromList(IEnumerable<string> contents, int selectedIndex = -1);
    int SelectIndexFromList(IEnumerable<string> contents, int selectedIndex = -1);
    string SelectFolder(string title = "");
    bool ConfirmationDialog(string title);
    string SelectFile(string filter = "", string defaultExt = "");
    #endregion API

    #region Manage Tags

    void ClearAttachedPicturesFromFiles(IEnumerable<NeonScriptTrack> tracks);
    Task ClearAttachedPicturesFromFilesAsync(IEnumerable<NeonScriptTrack> tracks);
    void ClearAttachedPictures(NeonScriptTrack track);

    /// <summary>
    /// Although it already returns a Task, this member is obsolete in favour of
    /// SaveAlbumPictureToTagsAsync with the same parameters; the three picture groups below repeat
    /// this obsolete, Async and Sync pattern.
    /// </summary>
    [Obsolete("Use async version")] Task SaveAlbumPictureToTags(NeonScriptAlbum album, bool overwrite);
    void SaveAlbumPictureToTagsSync(NeonScriptAlbum album, bool overwrite);
    Task SaveAlbumPictureToTagsAsync(NeonScriptAlbum album, bool overwrite);

    [Obsolete("Use async version")] Task ResizeAndSaveAlbumPictureToTags(NeonScriptAlbum album, bool overwrite, int width, int height, bool keepAspect);
    Task ResizeAndSaveAlbumPictureToTagsAsync(NeonScriptAlbum album, bool overwrite, int width, int height, bool keepAspect);
    void ResizeAndSaveAlbumPictureToTagsSync(NeonScriptAlbum album, bool overwrite, int width, int height, bool keepAspect);

    [Obsolete("Use async version")] Task SaveArtistPictureToTags(NeonScriptArtist artist, bool overwrite);
    Task SaveArtistPictureToTagsAsync(NeonScriptArtist artist, bool overwrite);
    void SaveArtistPictureToTagsSync(NeonScriptArtist artist, bool overwrite);

    [Obsolete("Use async version")] Task ResizeAndSaveArtistPictureToTags(NeonScriptArtist artist, bool overwrite, int width, int height, bool keepAspect);
    Task ResizeAndSaveArtistPictureToTagsAsync(NeonScriptArtist artist, bool overwrite, int width, int height, bool keepAspect);
    void ResizeAndSaveArtistPictureToTagsSync(NeonScriptArtist artist, bool overwrite, int width, int height, bool keepAspect);
    string DefaultAlbumPicture { get; }
    string DefaultArtistPicture { get; }
    /// <summary>
    /// pictureType is optional and defaults to ScriptAttachedPictureTypes.Other, whose value is 0.
    /// </summary>
    Task AddPictureToFileAsync(NeonScriptTrack track, string picture, string description, ScriptAttachedPictureTypes pictureType = ScriptAttachedPictureTypes.Other);
    void AddPictureToFile(NeonScriptTrack track, string picture, string description, ScriptAttachedPictureTypes pictureType = ScriptAttachedPictureTypes.Other);
    #endregion Manage Tags

    #region Playlists

    /// <summary>
    /// parentFolder is nullable and defaults to null in both the blocking and async forms.
    /// </summary>
    NeonScriptPlaylistFolder CreatePlaylistFolder(string name, NeonScriptPlaylistFolder? parentFolder = null);
    Task<NeonScriptPlaylistFolder> CreatePlaylistFolderAsync(string name, NeonScriptPlaylistFolder? parentFolder = null);
    /// <summary>
    /// This property is obsolete; GetPlaylistFolders returns a List and PlaylistFoldersAsync a Task
    /// of IEnumerable, the same split used for Playlists below.
    /// </summary>
    [Obsolete("Use async version")]IEnumerable<NeonScriptPlaylistFolder> PlaylistFolders { get; }
    List<NeonScriptPlaylistFolder> GetPlaylistFolders();
    Task<IEnumerable<NeonScriptPlaylistFolder>> PlaylistFoldersAsync();
    void AddToPlaylist(NeonScriptPlaylist playlist, IEnumerable<NeonScriptTrack> tracks);
    void AddToPlaylist(NeonScriptPlaylist playlist, NeonScriptTrack track);
    Task AddToPlaylistAsync(NeonScriptPlaylist playlist, IEnumerable<NeonScriptTrack> tracks);
    Task AddToPlaylistAsync(NeonScriptPlaylist playlist, NeonScriptTrack track);
    void DeletePlaylist(NeonScriptPlaylist playlist);
    NeonScriptPlaylist CreatePlaylist(string name, NeonScriptPlaylistFolder? parentFolder = null);
    IEnumerable<NeonScriptTrack> TracksInPlaylist(NeonScriptPlaylist playlist);
    Task<IEnumerable<NeonScriptTrack>> TracksInPlaylistAsync(NeonScriptPlaylist playlist);
    [Obsolete("Prefer async version")]IEnumerable<NeonScriptPlaylist> Playlists { get; }
    List<NeonScriptPlaylist> GetPlaylists();
    Task<IEnumerable<NeonScriptPlaylist>> PlaylistsAsync();
    /// <summary>
    /// Takes the playlist as a string, unlike the other playlist members, which take a
    /// NeonScriptPlaylist.
    /// </summary>
    IEnumerable<string> FilesInPlaylist(string playlist);
    /// <summary>
    /// playlistType picks one of the four ScriptExportPlaylistType formats; extendedInformation is
    /// optional and defaults to true.
    /// </summary>
    void ExportPlaylist(ScriptExportPlaylistType playlistType, string filename, bool relativePath, IEnumerable<NeonScriptTrack> tracks, bool extendedInformation = true);
    #endregion Playlists

    #region Player
    void Play(int index);
    void Pause();
    void Resume();
    void Next();
    void Previous();
    NeonScriptTrack? ActiveTrack { get; }
    double CurrentPosition { get; }
    void SetPosition(double newPosition);
    IEnumerable<NeonScriptTrack> TracksInPlayQueue();
    /// <summary>
    /// Reports one of the four NeonPlayerState values, where Undefined is 0.
    /// </summary>
    NeonPlayerState PlayerState { get; }
    void Stop();
    double Duration { get; }
    void EnqueueAndPlay(IEnumerable<NeonScriptTrack> tracks);
    void EnqueueNext(IEnumerable<NeonScriptTrack> tracks);
    void EnqueueLast(IEnumerable<NeonScriptTrack> tracks);
    int ActivePlayQueueIndex { get; }
    
    /// <summary>
    /// These flags are read-only; each is changed through its own setter method instead.
    /// </summary>
    bool AutoEnqueueActive { get; }
    void SetAutoEnqueue(bool active);
    bool CrossfadeActive { get; }
    void SetCrossfade(bool active);

    /// <summary>
    /// Volume can be changed two ways: this property setter or SetPlayerVolume below.
    /// </summary>
    int PlayerVolume { get; set; }
    /// <summary>
    /// Rating and favourite repeat the obsolete, Async and Sync triple, but here the obsolete
    /// member is void rather than Task-returning.
    /// </summary>
    [Obsolete("Use async version")] void RateCurrentTrack(int newRating);
    Task RateCurrentTrackAsync(int newRating);
    void RateCurrentTrackSync(int newRating);
    [Obsolete("Use async version")] void SetCurrentTrackAsFavourite(bool isFavourite);
    Task SetCurrentTrackAsFavouriteAsync(bool isFavourite);
    void SetCurrentTrackAsFavouriteSync(bool isFavourite);
    
    bool CanPlayPrevious { get; }
    bool CanPlayNext { get; }

    void SetPlayerVolume(int newVolume);
    #endregion Player

    #region Application Settings

    bool UsingLightTheme { get; }
    int DownsizeRating(int rating);
    int UpsizeRating(int rating);
    /// <summary>
    /// Typed key-value settings; each getter pairs with a setter taking the same string key.
    /// </summary>
    bool GetBooleanValue(string key);
    void SetBooleanValue(string key, bool value);
    int GetIntValue(string key);
    void SetIntValue(string key, int value);
    string GetStringValue(string key);
    void SetStringValue(string key, string value);
    bool ShuffleActive { get; }

    #endregion Application Settings

    #region Audio Encoding

    /// <summary>
    /// In this group, Task-returning members carry no Async suffix and their blocking counterparts
    /// carry a Sync suffix.
    /// </summary>
    Task DeleteSpecificTags(IEnumerable<NeonScriptTrack> tracks, ScriptTagDeleteTypes[] tags);
    void DeleteSpecificTagsSync(IEnumerable<NeonScriptTrack> tracks, ScriptTagDeleteTypes[] tags);
    Task DeleteSpecificTagsForFile(NeonScriptTrack track, ScriptTagDeleteTypes[] tags);
    void DeleteSpecificTagsForFileSync(NeonScriptTrack track, ScriptTagDeleteTypes[] tags);
    
    Task DeleteAllTags(IEnumerable<NeonScriptTrack> tracks);
    void DeleteAllTagsSync(IEnumerable<NeonScriptTrack> tracks);
    Task DeleteAllTagsForFile(NeonScriptTrack track);
    void DeleteAllTagsForFileSync(NeonScriptTrack track);

    void RenameFiles(IEnumerable<NeonScriptTrack> tracks, IEnumerable<string> newFilenames);
    void RenameFile(NeonScriptTrack track, string newFilename);
    string TagToFilename(NeonScriptTrack track, string template);
    string TagToString(NeonScriptTrack track, string template);

    Task UpdateFiletypeAsync(string sourceFile, string newFile);
    /// <summary>
    /// Batch overload taking two sequences of filenames, alongside the single-file form above.
    /// </summary>
    Task UpdateFiletypeAsync(IEnumerable<string> sourceFile, IEnumerable<string> newFile);
    void UpdateFiletypeSync(IEnumerable<string> sourceFile, IEnumerable<string> newFile);
    void UpdateFiletypeSync(string sourceFile, string newFile);
    /// <summary>
    /// Results come back through the two out parameters rather than a return value; SetMCLIPL
    /// writes the same pair.
    /// </summary>
    void GetMCLIPL(string filename, out string MCL, out string IPL);
    void SetMCLIPL(string filename, string MCL, string IPL);
    void SaveTagPictureToAlbumFolder(NeonScriptAlbum album, bool overwrite);
    void UpdateReplayGain(IEnumerable<NeonScriptTrack> tracks);
    void UpdateAudioMetadata(IEnumerable<NeonScriptTrack> tracks);
    void FilenameToTag(IEnumerable<NeonScriptTrack> tracks, string template);
    void CapitalizeAllFields(NeonScriptTrack track);
    NeonScriptTrack TrackFromFilename(string filename);
    void SaveTags(NeonScriptTrack track);
    /// <summary>
    /// Third CommitAllChanges overload, for tracks, with CommitAllChangesSync as its blocking twin.
    /// </summary>
    Task CommitAllChanges(IEnumerable<NeonScriptTrack> tracks);
    void CommitAllChangesSync(IEnumerable<NeonScriptTrack> tracks);
    /// <summary>
    /// Nullable return, so callers must check for null.
    /// </summary>
    NeonScriptTrack? TrackById(int detailId);

    #endregion Audio Encoding

    #region Helpers

    /// <summary>
    /// Both handles are exposed as raw IntPtr values.
    /// </summary>
    IntPtr WindowHandle { get;  }
    IntPtr VisualizationHandle { get;  }

    #endregion Helpers
    #region Async

    Task AsyncTest(int milliseconds);
    void AsyncWrapper(int milliseconds);
    #endregion Async
}
