using Helium.App.Dal.Interfaces;
using Helium.App.Models.Types;
using Helium.App.Models.Types.DuplicateFinder;
using Helium.Dal.Core.Abstractions.Interfaces;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Helium.Business.Interfaces
{
    /// <summary>
    /// Defaults shared by the searches: threshold 5, no folder filter, Soundex blacklist on, no
    /// file type filter.
    /// </summary>
    public interface IDuplicateFinderBusiness
    {

        /// <summary>
        /// Finds duplicate tracks across one or more Helium databases.
        /// </summary>
        /// <param name="mode">Comparison mode.</param>
        /// <param name="libraries">One or more database connections.</param>
        /// <returns>List of duplicate match groups.</returns>
        Task<List<MatchGroup>> FindDuplicateTracksInLibrariesAsync(DuplicateFinderMode mode, List<LibraryConnection> libraries,
            int? userId = null, int thresholdValue = 5, string folder = "", bool useSoundexBlackList = true,
            DuplicateFileTypes fileTypes = DuplicateFileTypes.All);


        /// <summary>
        /// Takes the same options as the track search but groups albums instead of tracks.
        /// </summary>
        Task<List<MatchGroup>> FindDuplicateAlumbsInLibrariesAsync(DuplicateFinderMode mode, List<LibraryConnection> libraries,
    int? userId = null, int thresholdValue = 5, string folder = "", bool useSoundexBlackList = true,
    DuplicateFileTypes fileTypes = DuplicateFileTypes.All);

        /// <summary>
        /// Works from an artist cache rather than database connections, so no folder or file type
        /// filter applies.
        /// </summary>
        Task<List<MatchGroup>> FindDuplicateArtistsAsync(IHeliumArtistCache artistCache, bool useSoundexBlackList = true, bool byArtistImage = false);
    }
}
