/*
 * Declares the data-access contracts for tracks. ITrackViewDal covers track ID queries, metadata
 * and tag updates, track removal, play history, volumes and artist lookups, and IVolumeDetailCache
 * holds a volume-to-detail-item mapping in memory. Most members take an int detail ID, and most
 * are asynchronous, though several have synchronous forms. The dictionary returned by
 * GetVolumeDetailItemsAsync has the same shape that IVolumeDetailCache.Assign accepts, so one can
 * be used to fill the other.
 */
using Helium.Models;
using System.Data;
using Helium.Abstractions.Types;
using Helium.App.Models.Helpers;
using Helium.App.Models.Types;
using Helium.Dal.Core.Types;
using BrateRix.Abstractions.Entities.Enums;

namespace Helium.App.Dal.Interfaces
{
    public interface ITrackViewDal
    {
        /// <summary>
        /// isOptimized defaults to false when callers pass only the SQL argument.
        /// </summary>
        Task<List<int>> GetTrackIdsAsync(string sqlArg, bool isOptimized = false);

        /// <summary>
        /// The result is an unnamed (bool, string) tuple, so callers read it through Item1 and
        /// Item2 or by deconstructing it.
        /// </summary>
        Task<(bool, string)> SetFavouriteAsync(int detailId, bool isFavourite);

        Task<List<TrackGenre>> GenresAsync();
        Task<Dictionary<int, List<int>>> GetGenreMappingsAsync();
        Task<Dictionary<int, List<HeliumArtistDetailItem>>> GetArtistMappingsAsync();
        Task<List<string>> UpdateRatingForTrack(HeliumTrack track, int newRating);
        Task UpdateBpmForTrack(HeliumTrack track, int newBpm);
        Task UpdateTemperatureForTrack(HeliumTrack track, float temperature);
        Task UpdateInitialKeyForTrack(HeliumTrack track, string initialKey);
        Task UpdateMoodForTrackAsync(HeliumTrack track, string mood);
        Task<int> GetRatingForTrackAsync(int detailId);
        /// <summary>
        /// The callback receives a string, an int and an IDbConnection with its IDbTransaction, so
        /// work done by the album picture action can join the same database transaction.
        /// </summary>
        Task UpdateTagsOnFiles(IMFileList fileList,
            Action<string, int, IDbConnection, IDbTransaction> updateAlbumPictureAction, HeliumTrack track);

        /// <summary>
        /// These properties are getter-only, so callers get the implementation's collection
        /// instances rather than replacing them. Album IDs sit in a HashSet and hold no duplicates,
        /// while the lists may repeat values.
        /// </summary>
        List<int> AffectedDetailIds { get; }
        HashSet<int> AffectedAlbumIds { get; }
        List<string> AffectedArtists { get; }
        List<string> DeletedArtists { get; }
        List<int> AffectedLabels { get; }
        Task RemoveTracks(List<HeliumTrack> tracks);
        /// <summary>
        /// The progress callback takes no arguments, so the caller keeps its own count of completed
        /// steps.
        /// </summary>
        Task RemoveTracksEx(List<HeliumTrack> tracks, Action updateProgressAction);
        void RemoveOrphanedGenres();
        List<int> RemoveOrphanedLabels();
        Task UpdateGainForFileAsync(int detailId, double trackGain, double albumGain, int parentDetailId);
        Task<List<int>> GetTracksFromArtistAsync(int artistId);
        int GetDetailIdByFilename(string filename);
        Task<int> GetAlbumIdForDetailItemAsync(int detailId);
        Task<List<DateTime>> PlayedDatesAsync(int detailId);
        Task<IEnumerable<int>> GetSimilarTracksAsync(HeliumTrack track);
        Task<int> PlayCounterAsync(int detailId);
        /// <summary>
        /// This is the blocking counterpart of PlayCounterAsync, for callers that cannot await.
        /// </summary>
        int PlayCounterSync(int detailId);
        /// <summary>
        /// Returns null when the implementation has no last-played date to report.
        /// </summary>
        Task<DateTime?> LastPlayedAsync(int detailId);
        Task<List<int>> GetTracksFromQueryAsync(string qry, string customSort);
        Task<List<int>> GetTracksFromSearchAsync(string expr);
        /// <summary>
        /// This overload limits the search to the given SimpleSearchField list.
        /// </summary>
        Task<List<int>> GetTracksFromSearchAsync(string expr, List<SimpleSearchField> fields);
        Task<List<StatisticsKeyValue>> GetTrackStatisticsForAlbumAsync(HeliumAlbum album);
        Task<List<int>> GetTracksForGenreAsync(int genreId);
        Task<List<int>> GetTracksForGenreStyleAsync(int styleId);
        Task<List<int>> GetTracksForReleaseYearAsync(int year);
        Task<List<int>> GetTracksForReleaseYearAndRecYearAsync(int year);
        Task<List<int>> GetSubtrackIdsByIdAsync(int id);
        Task<List<HeliumTrack>> GetDirtyItemsAsync();
        Task<List<HeliumTrack>> GetDirtyBpmItemsAsync();
        Task ClearDirtyItemsAsync();
        HashSet<int> GetFilteredTrackIds(string filter);
        void UpdateFilenameById(int id, string path, string filename);
        Task<List<TrackHolder>> GetAllFilesInPathAsync(string rootPath);
        void UpdatePath(int detailId, string newPath);

        Task UpdateFilenameAndTypeByIdAsync(int detailId, string filename, byte itemType, int bitrate, int sampleRate,
            int vbrCbr, bool hasSubtracks, long duration);

        Task UpdateFiletypeByIdAsync(int detailId, byte itemType);
        Task<List<TrackHolder>> GetFilesFromArtistAsync(int artistId);
        Task<List<TrackHolder>> GetFilesFromAlbumAsync(int albumId);
        Task UpdateArtistTagsOnFilesAsync(IMFileList fileList);
        Task MoveTracksToAlbumAsync(List<HeliumTrack> tracks, HeliumAlbum album);
        Task<List<int>> AllTracksForLabelAsync(int labelId);
        void AddTrackToVolume(int volume, int detailId);
        void RemoveTrackFromVolume(int detailId);
        Task<Dictionary<int, HeliumVolume>> GetVolumeCacheAsync();
        Task<Dictionary<int, List<int>>> GetVolumeDetailItemsAsync();
        /// <summary>
        /// keepExisting chooses whether current volume assignments stay alongside the given set or
        /// are replaced by it.
        /// </summary>
        void AssignTrackToVolumes(int detailId, HashSet<int> volumes, bool keepExisting);
        ExtraMetaDataForScripts GetExtraDataForTrack(int detailId);
        /// <summary>
        /// This is the batch form of GetExtraDataForTrack and returns one dictionary with int keys
        /// instead of one call per track.
        /// </summary>
        Task<Dictionary<int, ExtraMetaDataForScripts>> GetExtraDataForTracksAsync(IEnumerable<int> detailIds);
        void UpdateLastModifiedForFilename(string filename);
        /// <summary>
        /// The nullable result means callers must handle the case where no parent track is found.
        /// </summary>
        Task<HeliumTrack?> GetParentTrackForSubtrackAsync(int parentId);

        Dictionary<PluginExternalIds, string> ExternalIdsForTrack(int detailId);

        void UpdateReplayGain(int detailId, double trackGain, double albumGain);
        void UpdateMetadata(int detailId, string filename, HeliumTrack track);
        Task UpdateTotalTracksForAlbum(int albumId);
        /// <summary>
        /// Works like RemoveTracksEx but returns a RemoveTracksHolder instead of nothing.
        /// </summary>
        Task<RemoveTracksHolder> RemoveTracksOpt(List<HeliumTrack> tracks, Action updateProgressAction);
        Task UpdateLyricsAsync(int detailId, string lyrics);
        List<int> GetArtistForGroupMember(int artistId);
        int GetArtistIdByName(string name);
        Dictionary<int, List<int>> GetGroupArtistIdsForMembers(IEnumerable<int> memberArtistIds);
    }

    /// <summary>
    /// Holds, in memory, int keys mapped to lists of int IDs, matching the result of
    /// ITrackViewDal.GetVolumeDetailItemsAsync.
    /// </summary>
    public interface IVolumeDetailCache
    {
        Dictionary<int, List<int>> VolumeDetailItems { get; }
        bool Exists(int id);
        void Add(int id);
        /// <summary>
        /// Takes a whole mapping at once, unlike Add, which takes a single ID.
        /// </summary>
        void Assign(Dictionary<int, List<int>> data);
    }
}
