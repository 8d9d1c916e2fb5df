using System.ComponentModel;
using Helium.Abstractions.Interfaces.Models;
using Helium.App.Models.Helpers;

namespace Helium.App.Models.Types
{
    /// <summary>
    /// An artist of the library as the artist views, caches and templates read it (one row of
    /// tblArtists with its country name, totals and the current user's rating). Only IsSelected,
    /// IsFavourite and ArtistImage raise PropertyChanged.
    /// </summary>
    public class HeliumArtist : INotifyPropertyChanged, INeonArtist
    {
        private bool _isSelected;
        private bool _isFavourite;
        private string _artistImage;

        public int ArtistId { get; set; }
        public string ArtistName { get; set; }
        public string ArtistSortOrder { get; set; }
        public int CountryId { get; set; }
        public string Country { get; set; }
        public string ArtistPicturePath { get; set; }
        public int Formed { get; set; }
        public int Disbanded { get; set; }
        public string FormedDate { get; set; }
        public string DisbandedDate { get; set; }
        public string ArtistUrl { get; set; }
        public string BornName { get; set; }
        public bool IsArtist { get; set; }
        public int TotalItems { get; set; }
        public byte Rating { get; set; }
        public string Biography { get; set; }
        public string DiscogsArtistId { get; set; }
        public bool IsAlbumArtist { get; set; }

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                _isSelected = value;
                OnPropertyChanged(nameof(IsSelected));
            }
        }

        public bool IsFavourite
        {
            get => _isFavourite;
            set
            {
                _isFavourite = value;
                OnPropertyChanged(nameof(IsFavourite));
            }
        }

        /// <summary>
        /// The picture shown: the cached copy of ArtistPicturePath, or the default artist image.
        /// </summary>
        public string ArtistImage
        {
            get => _artistImage;
            set
            {
                _artistImage = value;
                OnPropertyChanged(nameof(ArtistImage));
            }
        }

        /// <summary>
        /// Half the downsized rating in stars, as HeliumAlbum.RatingText: 0 gives an empty string.
        /// </summary>
        public string RatingText
        {
            get
            {
                var f = TalrofenHelpers.DownsizeRating(Rating) / 2.0;
                if (f == 0)
                    return string.Empty;
                return f == 1 ? $"{f} star" : $"{f} stars";
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
