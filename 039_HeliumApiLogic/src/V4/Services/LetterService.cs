using Helium.Api.Models.V4.Entities;
using Helium.Api.Models.V4.Interfaces.Data;
using Helium.Api.Models.V4.Interfaces.Services;
using System.Collections.Generic;

namespace Helium.Api.Logic.V4.Services
{
    /// <summary>
    /// Supplies the index letters, collections, ratings and added or played dates used to browse
    /// the library.
    /// </summary>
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

        public IEnumerable<string> AlbumLetters()
        {
            return _albumDataAccess.GetLetters();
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

        public IEnumerable<AlbumCollection> GetCollections()
        {
            return _albumCollectionDataAccess.GetAll();
        }

        public IEnumerable<string> GetRatings()
        {
            return _trackDataAccess.GetRatings();
        }

        /// <summary>
        /// Added and played dates narrow from year to month to day, each level taking the choices
        /// above it.
        /// </summary>
        public IEnumerable<string> AddedYears()
        {
            return _albumDataAccess.AddedYears();
        }

        public IEnumerable<string> AddedYearsMonths(int year)
        {
            return _albumDataAccess.AddedYearsMonths(year);
        }

        public IEnumerable<string> AddedYearsMonthsDays(int year, int month)
        {
            return _albumDataAccess.AddedYearsMonthsDays(year, month);
        }

        public IEnumerable<string> PlayedYears()
        {
            return _albumDataAccess.PlayedYears();
        }

        public IEnumerable<string> PlayedYearsMonths(int year)
        {
            return _albumDataAccess.PlayedYearsMonths(year);
        }

        public IEnumerable<string> PlayedYearsMonthsDays(int year, int month)
        {
            return _albumDataAccess.PlayedYearsMonthsDays(year, month);
        }

        private IAlbumDataAccess _albumDataAccess;
        private IArtistDataAccess _artistDataAccess;
        private ILabelDataAccess _labelDataAccess;
        private ITrackDataAccess _trackDataAccess;
        private IAlbumCollectionDataAccess _albumCollectionDataAccess;
    }
}
