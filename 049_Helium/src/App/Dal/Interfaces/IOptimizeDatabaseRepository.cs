/*
 * Declares database maintenance steps, each run as its own Task: duplicate removal, repairs of
 * dates, ratings and labels, orphan cleanup, and count and sync updates. Several steps take a user
 * id, and both unlinked-label repairs take the track cache.
 */
using Helium.Abstractions.Interfaces;
using Helium.Dal.Core.Progress;

namespace Helium.App.Dal.Interfaces;

public interface IOptimizeDatabaseRepository
{
    /// <summary>
    /// The setter lets a caller attach an IProgress receiver for OptimizeDatabaseProgress values.
    /// </summary>
    IProgress<OptimizeDatabaseProgress> Progress { get; set; }
    Task RemoveDuplicateGenres();
    Task RepairAlbumAddedDate();
    Task RemoveDuplicateArtistRatings();
    Task RemoveDuplicateAlbumRatings();
    Task RepairDetailRatings(int userId);
    Task RepairArtistRatings(int userId);
    Task RepairAlbumRatings(int userId);
    Task UpdateArtistTotalTracksCount();
    Task UpdateParentCurrentTrack();
    Task RecalcAlbumItemTypes();
    Task RemoveOrphanedRatings();
    Task RemoveOrphanedAlbumRatings();
    Task RemoveOrphanedVolumes();
    Task RemoveOrphanedAlbums();
    Task ClearNewArtists();
    Task RemoveDuplicateLabels();
    Task RepairUnlinkedLabels(IHeliumTracksCache tracksCache);
    Task RepairUnlinkedLabelsFromLabelTable(IHeliumTracksCache tracksCache);
    Task RemoveOrphanedArtists();
    Task OptimizeDatabase();
    /// <summary>
    /// This step takes the general settings object instead of a user id or a cache.
    /// </summary>
    Task OptimizeOptionMissingArtistPictures(IGeneralSettings generalSettings);
    Task RemoveArtistsWithoutTracks();
    Task SyncLastPlayed(int userId);
    Task SyncAlbumRecYearToRelYear();
    Task ConnectTracksWithNoArtists(int userId);
    Task RemoveIncorrectMultipleArtists();
}
