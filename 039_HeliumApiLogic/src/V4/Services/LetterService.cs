/*
 * Supplies index values drawn from the library: first letters of albums, artists, album artists
 * and labels, album collections, track ratings, and the years, months and days on which albums
 * were added or played. Each method hands the call to a single data access and returns its result
 * unchanged. The async methods only await the data-access task, and the synchronous ones return
 * directly.
 */
using Helium.Api.Models.Entities;
using Helium.Api.Models.Interfaces.Data;
using Helium.Api.Models.Interfaces.Services;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Helium.Api.Logic.V4.Services
{
    public class LetterService : ILetterService
    {
        public LetterService(
            IAlbumDataAccess albumDataAccess,
            IArtistDataAccess artistDataAccess,
            ILabelDataAccess labelDataAccess,
            ITrackDataAccess trackDataAccess,
            IAlbumCollectionDataAccess albumCollectionDataAccess)
        {
            _albumDataAccess = albumDataAccess;
            _artistDataAccess = artistDataAccess;
            _labelDataAccess = labelDataAccess;
            _trackDataAccess = trackDataAccess;
            _albumCollectionDataAccess = albumCollectionDataAccess;
        }

        public async Task<IEnumerable<string>> AlbumLetters()
        {
            return await _albumDataAccess.GetLetters();
        }

        public IEnumerable<string> ArtistLetters()
        {
            return _artistDataAccess.GetLetters();
        }

        public IEnumerable<string> AlbumArtistLetters()
        {
            return _artistDataAccess.GetAlbumArtistLetters();
        }

        public IEnumerable<string> LabelLetters()
        {
            return _labelDataAccess.GetLetters();
        }

        /// <summary>
        /// The first letters of the album titles (the album letters).
        /// </summary>
        public IEnumerable<string> TitleLetters()
        {
            // Blocks on the same album letter query that AlbumLetters awaits, so both return the
            // same letters. GetResult holds the calling thread until the query completes.
            return _albumDataAccess.GetLetters().GetAwaiter().GetResult();
        }

        public IEnumerable<AlbumCollection> GetCollections()
        {
            return _albumCollectionDataAccess.GetAll();
        }

        public IEnumerable<string> GetRatings()
        {
            return _trackDataAccess.GetRatings();
        }

        public async Task<IEnumerable<string>> AddedYears()
        {
            return await _albumDataAccess.AddedYears();
        }

        /// <summary>
        /// The year narrows the month list, and the day list below needs both year and month, so a
        /// caller drills down from year to month to day.
        /// </summary>
        public async Task<IEnumerable<string>> AddedYearsMonths(int year)
        {
            return await _albumDataAccess.AddedYearsMonths(year);
        }

        public async Task<IEnumerable<string>> AddedYearsMonthsDays(int year, int month)
        {
            return await _albumDataAccess.AddedYearsMonthsDays(year, month);
        }

        /// <summary>
        /// The played-date lists mirror the added-date ones and are also read from the album data
        /// access.
        /// </summary>
        public async Task<IEnumerable<string>> PlayedYears()
        {
            return await _albumDataAccess.PlayedYears();
        }

        public async Task<IEnumerable<string>> PlayedYearsMonths(int year)
        {
            return await _albumDataAccess.PlayedYearsMonths(year);
        }

        public async Task<IEnumerable<string>> PlayedYearsMonthsDays(int year, int month)
        {
            return await _albumDataAccess.PlayedYearsMonthsDays(year, month);
        }

        /// <summary>
        /// Each data access is used only by the methods that read from it. The track data access
        /// serves ratings and nothing else.
        /// </summary>
        private IAlbumDataAccess _albumDataAccess;
        private IArtistDataAccess _artistDataAccess;
        private ILabelDataAccess _labelDataAccess;
        private ITrackDataAccess _trackDataAccess;
        private IAlbumCollectionDataAccess _albumCollectionDataAccess;
    }
}
