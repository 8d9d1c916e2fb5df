/*
 * Declares an asynchronous repository contract for rebuilding artist summaries, ratings and the
 * artist and genre table, with settable cancellation and progress hooks.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Helium.Abstractions.Types;

namespace Helium.Abstractions.Interfaces.Dal
{
    public interface IArtistGenreUpdaterRepository
    {
        /// <summary>
        /// Callers may omit specificArtists, which then arrives as null.
        /// </summary>
        Task UpdateArtistSummaryByArtistNameFromAdd(ArtistSummaryUpdateModes updateMode, List<string> specificArtists=null);
        Task PopulateArtistRatings();
        Task UpdateArtistAndGenreTable(Dictionary<string, string> artistPictures);
        ICancellation Cancellation { get; set; }
        IProgressUpdater ProgressUpdater { get; set; }
        List<string> DeletedArtists { get; }
    }
}
