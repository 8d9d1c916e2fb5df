using System.Threading.Tasks;
using System.Collections.Generic;

using Helium.Abstractions.Types;

namespace Helium.Abstractions.Interfaces.Dal
{
    public interface IArtistUpdaterRepository
    {
        // Artists for new albums, or requested
        Task UpdateArtistSummaryByArtistNameFromAdd(ArtistSummaryUpdateModes updateMode, List<string> specificArtists = null, bool forceAvoidIn = false);

        // Recalculate artist table ratings based on current album ratings
        Task PopulateArtistRatings();

        // Used by the quickscan routines to delete orphaned artists, and update summary data
        Task UpdateArtistTable(Dictionary<string, string> artistPictures, bool forceAvoidIn = false);

        /// <summary>
        /// Set these before calling the update methods so they can report and stop.
        /// </summary>
        ICancellation Cancellation { get; set; }
        IProgressUpdater ProgressUpdater { get; set; }

        /// <summary>
        /// Filled by the update methods with the artists removed and the ids changed.
        /// </summary>
        List<string> DeletedArtists { get; }
        List<int> UpdatedArtistIds { get; }
    }
}
