/*
 * Contract for refreshing artist summaries, artist ratings and the artist table. It uses the
 * settable cancellation and progress hooks, and it exposes the names of deleted artists and the
 * ids of updated artists for callers to read afterwards.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Helium.Abstractions.Types;

namespace Helium.Abstractions.Interfaces.Dal
{
    public interface IArtistUpdaterRepository
    {
        Task UpdateArtistSummaryByArtistNameFromAdd(ArtistSummaryUpdateModes updateMode, List<string> specificArtists = null, bool forceAvoidIn = false);
        Task PopulateArtistRatings();
        Task UpdateArtistTable(Dictionary<string, string> artistPictures, bool forceAvoidIn = false);
        ICancellation Cancellation { get; set; }
        IProgressUpdater ProgressUpdater { get; set; }
        System.Collections.Generic.HashSet<string> DeletedArtists { get; }
        System.Collections.Generic.HashSet<int> UpdatedArtistIds { get; }
    }
}
