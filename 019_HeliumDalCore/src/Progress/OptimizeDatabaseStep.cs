/*
 * Names the stages of a database optimization run; Undefined has value 0, so it is the default for
 * any unassigned step.
 */
namespace Helium.Dal.Core.Progress;

public enum OptimizeDatabaseStep
{
    Undefined,
    RepairAlbumAddedDates,
    RemoveDuplicateArtistRatings,
    RemoveDuplicateAlbumRatings,
    RepairDetailRatings,
    RepairArtistAndAlbumRatings,
    UpdateArtistTotalCount,
    UpdateParentCurrentTrack,
    RecalculateAlbumItemTypes,
    RemoveOrphanedRatings,
    RemoveOrphanedArtists,
    OptimizeDatabase,
    RemoveOrphanedAlbumRatings,
}
