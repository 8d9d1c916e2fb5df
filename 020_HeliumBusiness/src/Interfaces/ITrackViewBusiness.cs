/*
 * Declares the business-layer contract for tracks. It covers queries that return HeliumTrack lists
 * or observable collections, per-track updates of rating, mood, BPM, key and gain, cache upkeep,
 * volume mapping, and bulk removal with progress reporting. Most members return Tasks, and some
 * have synchronous twins such as GetPlayCountSync beside GetPlayCountAsync. Several read-only
 * properties expose id and name lists held on the implementing instance, so callers read them
 * after the calls that fill them. The interface defines no behaviour itself; every member is a
 * signature that an implementation must supply.
 */
using System.Collections.ObjectModel;
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Interfaces.TagToFilename;
using Helium.Abstractions.Models;
using Helium.Abstractions.Types;
using Helium.App.Dal.Interfaces;
using Helium.App.Models.Helpers;
using Helium.App.Models.Types;
using Helium.Dal.Core.Types;
using Helium.Models;
using BrateRix.Abstractions.Entities.Enums;

namespace Helium.Business.Interfaces;

/// <summary>
/// Implementations must provide every member below, including both overloads of GetTracksFromCache,
/// GetTracksFromSearch and RemoveTracksEx, because these members have no default bodies.
/// </summary>
public interface ITrackViewBusiness
{
    List<HeliumTrack> SortTracks(List<HeliumTrack> tracks);
    Task<int> GetRatingForTrackAsync(int detailId);
    HeliumTrack? GetTrackById(int id);
    Task<List<string>> UpdateRatingForTrack(HeliumTrack track, int newRating);
    Task UpdateMoodForTrackAsync(HeliumTrack track, string mood);
    Task UpdateBpmForTrack(HeliumTrack track, int newBpm);
    Task UpdateTemperatureForTrack(HeliumTrack track, float temperature);
    Task UpdateInitialKeyForTrack(HeliumTrack track, string initialKey);
    Task<ObservableCollection<TrackGenre>> GenresAsync();
    Task<List<HeliumTrack>> GetAllTracks();
    Task<List<HeliumTrack>> GetAllTracksStartupAsync();
    Task<List<HeliumTrack>> GetTracksFromArtistAsync(int artistId);

    Task<List<HeliumTrack>> GetTracksFromArtistUsingCacheAsync(int artistId);

    /// <summary>
    /// Optional-argument defaults are taken from this declaration at the call site when calling
    /// through the interface. Changing the null source and filter collections or the empty
    /// customSort here changes what those callers pass, not the implementation's own defaults.
    /// </summary>
    ObservableCollection<HeliumTrack> GetTracksFromCache(string filter, bool isFavourite, int rating, string genre,
        List<HeliumTrack>? sourceCollection = null, IEnumerable<int>? filteredTracks = null,
        string customSort = "");

    /// <summary>
    /// A call that passes only a string and a List&lt;SimpleSearchField&gt; binds to this overload,
    /// because the longer overload requires a bool as its second argument.
    /// </summary>
    ObservableCollection<HeliumTrack> GetTracksFromCache(string filter, List<SimpleSearchField> searchFields);

    /// <summary>
    /// Returns a named tuple, so callers can read updateOk and errorMessage by name instead of
    /// Item1 and Item2.
    /// </summary>
    Task<(bool updateOk, string errorMessage)> SetFavouriteAsync(int detailId, bool isFavourite);
    Task CacheAllTracks();
    Task CacheAllTracksStartupAsync();
    Task MapArtistsToTracksAsync(List<int> detailIds);
    void InvalidateTrackMappings();
    void MarkStartupMappingsComplete();
    /// <summary>
    /// These parameterless properties expose state kept on the implementing instance between calls,
    /// and every holder of that same instance shares it.
    /// </summary>
    List<int> AffectedDetailIds { get; }
    /// <summary>
    /// AffectedAlbumIds is a HashSet, so a repeated album id is stored once. The List-typed
    /// neighbours can hold duplicates.
    /// </summary>
    HashSet<int> AffectedAlbumIds { get; }
    List<string> AffectedArtists { get; }
    List<int> AffectedLabels { get; }
    /// <summary>
    /// The callback receives a string, an int and an IDbConnection with an IDbTransaction supplied
    /// by the implementation, so caller code can work with that connection and transaction. The
    /// connection properties are passed as a separate argument.
    /// </summary>
    Task UpdateTagsOnFiles(IMFileList fileList, Action<string, int, System.Data.IDbConnection, System.Data.IDbTransaction> updateAlbumPictureAction, IConnectionProps connectionProps);
    /// <summary>
    /// Callers that omit forceUseInStatement pass false.
    /// </summary>
    Task RecacheTracksAsync(List<int> ids, bool forceUseInStatement = false);

    void RemoveOrphanedGenres();
    /// <summary>
    /// Callers may omit newFolders, and the implementation then receives null.
    /// </summary>
    void HousekeepAddFolders(IEnumerable<string> newFolders = null);
    List<int> RemoveOrphanedLabels();
    Task UpdateGainForFileAsync(int detailId, double trackGain, double albumGain);
    int GetDetailIdByFilename(string filename);
    int GetDetailIdByFilenameFromCache(string filename);
    Task<int> GetAlbumIdForDetailItemAsync(int detailId);
    Task<List<DateTime>> PlayedDatesAsync(int detailId);
    List<HeliumTrack> GetTrackVersions(string title, string artist, string remix);
    /// <summary>
    /// limit defaults to 0, as it does for GetFavouriteTracksFromArtist; the signature leaves the
    /// meaning of 0 to the implementation.
    /// </summary>
    Task<List<HeliumTrack>> GetSimilarTracksAsync(HeliumTrack track, int limit = 0);
    Task<int> PlayCounterAsync(int detailId);
    Task<List<TrackCredit>> GetCreditsForTrackAsync(int detailId);
    Task<DateTime?> LastPlayedAsync(int detailId);
    
    /// <summary>
    /// Gets tracks from a multi-line query where each line is a search string.
    /// </summary>
    /// <param name="qry">Multi-line query where each line is a search term</param>
    /// <param name="customSort">Optional custom sorting for the results</param>
    /// <returns>List of matching tracks</returns>
    Task<List<HeliumTrack>> GetTracksFromQuery(string qry, string customSort = "");

    Task<List<HeliumTrack>> GetTracksFromSearch(string expr);
    Task<List<HeliumTrack>> GetTracksFromSearch(string expr, List<SimpleSearchField> searchFields);
    Task<List<HeliumTrack>> GetSmartPlaylistTracksBySmp(SmartPlaylistContainer smp, IQueryEngine queryEngine);
    Task<ObservableCollection<TrackStatisticsItem>> GetTrackStatisticsForAlbumAsync(HeliumAlbum album);
    Task<List<HeliumTrack>> GetTracksForGenre(int genreId);
    Task<List<HeliumTrack>> GetTracksForGenreStyle(int styleId);
    /// <summary>
    /// includeRecYear defaults to false, so a call with only a year passes false.
    /// </summary>
    Task<List<HeliumTrack>> GetTracksForYear(int year, bool includeRecYear = false);
    
    void RemoveTracksFromCache(List<int> ids);
    Task<List<int>> SubtracksForFileAsync(string filename);
    Task<List<HeliumTrack>> GetDirtyItemsAsync();
    Task<List<HeliumTrack>> GetDirtyBpmItemsAsync();
    Task ClearDirtyItemsAsync();
    void UpdateFilenameInCache(int detailId, string newFilename);
    void ClearTrackCache();
    Task<int> GetPlayCountAsync(int id);

    int GetPlayCountSync(int id);
    void UpdateFilenameById(int id, string newFilename);
    HeliumTrack? GetTrackByFilename(string filename);
    Task<List<TrackHolder>> GetAllFilesInPathAsync(string rootPath);
    void UpdatePath(int detailId, string newPath);
    List<HeliumTrack> GetTracksFromIdList(List<int> ids);
    Task UpdateFilenameAndTypeByIdAsync(int detailId, string filename, byte itemType, int bitrate, int sampleRate, int vbrCbr, bool hasSubtracks, long duration);
    Task UpdateFiletypeByFilenameAsync(byte itemType, List<RenamedFile> fileList);
    Task<List<TrackHolder>> GetFilesFromArtistAsync(int artistId);
    Task<List<TrackHolder>> GetFilesFromAlbumAsync(int albumId);

    Task UpdateArtistTagsOnFilesAsync(IMFileList fileList);
    Task MoveTracksToAlbumAsync(List<HeliumTrack> tracks, int albumId);
    int TrackCount { get; }
    Task RemoveTracksEx(List<HeliumTrack> tracks);
    /// <summary>
    /// This overload adds an Action that the implementation can invoke to report progress.
    /// RemoveTracksOpt takes the same arguments but returns a RemoveTracksHolder instead of a bare
    /// Task.
    /// </summary>
    Task RemoveTracksEx(List<HeliumTrack> tracks, Action updateProgressAction);
    Task<RemoveTracksHolder> RemoveTracksOpt(List<HeliumTrack> tracks, Action updateProgressAction);
    /// <summary>
    /// DeletedArtistIds and ChangedAlbumIds have only getters here, so callers can read the lists
    /// or modify their contents but cannot replace them.
    /// </summary>
    List<int> DeletedArtistIds { get; }
    List<int> ChangedAlbumIds { get; }
    ObservableCollection<HeliumTrack> GetFavouriteTracksFromArtist(string artist, int limit = 0);

    /// <summary>
    /// Gets a track from cache by ID.
    /// </summary>
    HeliumTrack? FromCacheById(int id);
    
    /// <summary>
    /// Gets a track from cache by filename.
    /// </summary>
    HeliumTrack? FromCacheByFilename(string filename);

    /// <summary>
    /// Every Calculate* member takes an ITagToString, so the caller passes in the tag-to-text
    /// conversion on each call.
    /// </summary>
    void CalculateAllUserTrackFields(ITagToString tagToString);
    void CalculateAllUserTrackFieldsOpt(ITagToString tagToString);

    void CalculateUserTrackFields(ITagToString tagToString, List<HeliumTrack>? tracks);

    void CalculateUserTrackFieldsNoCache(ITagToString tagToString, List<HeliumTrack>? tracks);
    /// <summary>
    /// Takes a single nullable HeliumTrack rather than a list, so a null argument is allowed by the
    /// signature.
    /// </summary>
    void CalculateUserTrackFieldsNoCacheSingleFile(ITagToString tagToString, HeliumTrack? tracks);
    int GetAbsoluteDetailId(string filename);
    int GetAbsoluteDetailIdFromCache(string filename);

    Task<List<HeliumTrack>> AllTracksForLabelAsync(int labelId);

    /// <summary>
    /// replaceValue defaults to false, and the method returns the sort as a string.
    /// </summary>
    string GetSortingLinq(bool replaceValue = false);
    void AssignTracksToVolume(int volumeId, List<HeliumTrack> tracks);
    Task ClearVolumeForTracksAsync(List<HeliumTrack> tracks);
    Task PopulateVolumeCollectionsAsync();
    void RemapVolumes(int detailId, string filename);
    ExtraMetaDataForScripts GetExtraDataForTrack(int detailId);

    /// <summary>
    /// Returns ExtraMetaDataForScripts for multiple tracks in one database query.
    /// Use this before wide-block script execution to avoid per-track DB round-trips.
    /// </summary>
    /// <param name="detailIds">Track DetailIds to fetch data for</param>
    /// <returns>Dictionary keyed by DetailId</returns>
    Task<Dictionary<int, ExtraMetaDataForScripts>> GetExtraDataForTracksAsync(IEnumerable<int> detailIds);
    void UpdateLastModifiedForFilename(string filename);
    Task<HeliumTrack> GetParentTrackForSubtrackAsync(int parentId);
    /// <summary>
    /// Results are keyed by PluginExternalIds, so each id kind maps to at most one string for a
    /// given track.
    /// </summary>
    Dictionary<PluginExternalIds, string> ExternalIdsForTrack(int detailId);
    (string? discogsid, string? discogsurlclean) DiscogsIdForTrack(int detailId);

    void UpdateReplayGain(int detailId, double trackGain, double albumGain);
    void UpdateMetadata(int detailId, string filename, HeliumTrack track);

    int BitrateForAlbum(int albumId);
    string SamplerateForAlbum(int albumId);
    int BitsPerSecondForAlbum(int albumId);

    /// <summary>
    /// The grouped form on the next line has no includeRemix flag and returns two lists, worksAs
    /// and worksWith, together as a named tuple.
    /// </summary>
    List<HeliumTrack> AllTracksFromArtist(string artistName, bool includeRemix, bool useGroupMembers);
    (List<HeliumTrack> worksAs, List<HeliumTrack> worksWith) AllTracksFromArtistGrouped(string artistName, bool useGroupMembers);
    /// <summary>
    /// Takes member artist ids and returns a dictionary from int keys to lists of ints, so one key
    /// can map to several ids.
    /// </summary>
    Dictionary<int, List<int>> GetGroupArtistIdsForMembers(IEnumerable<int> memberArtistIds);
    Task UpdateLyricsAsync(int detailId, string lyrics);
}
