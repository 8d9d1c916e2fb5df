namespace Helium.Dal.Core.Abstractions.Interfaces;

using System.Collections.Generic;
using System.Threading.Tasks;
using Helium.Abstractions.Types;
using Helium.Abstractions.Interfaces;

/// <summary>
/// Rebuilds artist summaries and the artist table, with cancellation and progress supplied through
/// settable properties. The artists it deletes and the ids it updates build up in read-only sets,
/// so duplicates collapse.
/// </summary>
public interface IArtistUpdaterRepository
{
    ICancellation Cancellation { get; set; }
    Helium.Abstractions.Interfaces.IProgressUpdater ProgressUpdater { get; set; }
    HashSet<string> DeletedArtists { get; }
    HashSet<int> UpdatedArtistIds { get; }
    /// <summary>
    /// specificArtists defaults to null, and forceAvoidIn to false.
    /// </summary>
    Task UpdateArtistSummaryByArtistNameFromAdd(ArtistSummaryUpdateModes updateMode, List<string> specificArtists = null, bool forceAvoidIn = false);

    Task PopulateArtistRatings();
    Task UpdateArtistTable(Dictionary<string, string> artistPictures, bool forceAvoidIn = false);
}
