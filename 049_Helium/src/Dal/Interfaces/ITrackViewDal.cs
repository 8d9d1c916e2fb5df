/*
 * Declares the track contract: track and id queries, ratings, favourites and gain, tag writes to
 * files, removals, housekeeping, and path and filename updates. Several members are read-only
 * collection properties rather than methods: the Affected and Deleted lists, Genres and
 * GetDirtyItems. Asynchronous members return a Task and must be awaited for completion and errors.
 */
using Helium.Abstractions.Types;
using Helium.App.Models.Types;
using Helium.Models;
using Helium.App.Models.Helpers;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Helium.Dal.Interfaces
{
    public interface ITrackViewDal
    {
        /// <summary>
        /// isOptimized defaults to false in both of these queries. The default is fixed at call
        /// sites made through this interface.
        /// </summary>
        List<HeliumTrack> GetTracks(string arg, bool isOptimized = false);
        List<int> GetTrackIds(string sqlArg, bool isOptimized = false);
        void SetFavourite(int detailId, bool isFavourite);
        List<TrackGenre> Genres { get; }
        List<HeliumGenre> GetGenres();
        List<HeliumStyle> GetStyles();
        Dictionary<int, List<int>> GetGenreMappings();
        Dictionary<int, List<HeliumArtistDetailItem>> GetArtistMappings();
        /// <summary>
        /// Updates the rating for a specific track
        /// </summary>
        Task<List<string>> UpdateRatingForTrack(HeliumTrack track, int newRating);
        int GetRatingForTrack(int detailId);
        /// <summary>
        /// The caller passes an Action&lt;string, int&gt; callback that the implementation may
        /// invoke while updating. Awaiting the returned Task is the only way to know the update has
        /// finished.
        /// </summary>
        Task UpdateTagsOnFiles(IMFileList fileList, Action<string, int> updateAlbumPictureAction);
        List<int> AffectedDetailIds { get; }
        /// <summary>
        /// AffectedAlbumIds is a HashSet while AffectedDetailIds is a List, so album ids come back
        /// unique and unordered and detail ids keep their order.
        /// </summary>
        HashSet<int> AffectedAlbumIds { get; }
        List<string> AffectedArtists { get; }
        List<string> DeletedArtists { get; }
        List<int> AffectedLabels { get; }
        /// <summary>
        /// Returns a Task, so the caller should await it before relying on the tracks being gone.
        /// </summary>
        Task RemoveTracks(List<HeliumTrack> tracks);
        void RemoveOrphanedGenres();
        List<int> RemoveOrphanedLabels();
        void UpdateGainForFile(int detailId, double trackGain, double albumGain, int parentDetailId);
        List<int> GetArtistAlbumLessTracks(int albumId, int artistId);
        List<int> GetTracksFromArtist(int artistId);
        int GetDetailIdByFilename(string filename);
        int GetAlbumIdForDetailItem(int detailId);
        List<DateTime> PlayedDates(int detailId);
        /// <summary>
        /// Returns IEnumerable, which may be evaluated lazily. Copy it to a list if it will be
        /// enumerated more than once.
        /// </summary>
        IEnumerable<int> GetSimilarTracks(HeliumTrack track, HashSet<int> filteredTracks);
        int PlayCounter(int detailId);
        /// <summary>
        /// The DateTime is nullable, so callers must handle a missing value.
        /// </summary>
        DateTime? LastPlayed(int detailId);
        List<int> GetTracksFromQuery(string qry, string customSort);
        List<int> GetTracksFromSearch(string expr);
        List<StatisticsKeyValue> GetTrackStatisticsForAlbum(HeliumAlbum album);
        List<int> GetTracksForGenre(int genreId);

        List<int> GetTracksForGenreStyle(int styleId);
        
        List<int> GetTracksForReleaseYear(int year);
        List<int> GetSubtrackIdsById(int id);
        /// <summary>
        /// GetDirtyItems is a read-only property despite its method-style name, and ClearDirtyItems
        /// is a separate call.
        /// </summary>
        List<HeliumTrack> GetDirtyItems { get; }
        void ClearDirtyItems();
        void HousekeepAddFolders(IEnumerable<string> newFolders);
        HashSet<int> GetFilteredTrackIds(string filter);
        void UpdateFilenameById(int id, string path, string filename);
        List<TrackHolder> GetAllFilesInPath(string rootPath);
        void UpdatePath(int detailId, string newPath);
        /// <summary>
        /// Several positional parameters of similar numeric types (byte, int, int, int, bool, long)
        /// follow the filename. Named arguments at call sites help keep them from being swapped.
        /// </summary>
        void UpdateFilenameAndTypeById(int detailId, string filename, byte itemType, int bitrate, int sampleRate, int vbrCbr, bool hasSubtracks, long duration);
        List<TrackHolder> GetFilesFromArtist(int artistId);
        List<TrackHolder> GetFilesFromAlbum(int albumId);
        void UpdateArtistTagsOnFiles(IMFileList fileList);
        void MoveTracksToAlbum(List<HeliumTrack> tracks, HeliumAlbum album);
        List<int> AllTracksForLabel(int labelId);
    }
}
