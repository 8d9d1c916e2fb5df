using System.ComponentModel;
using Helium.Abstractions.Interfaces.Models;
using Helium.App.Models.Helpers;
using NeonScripting.Models;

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

        /// <summary>
        /// True when the library already holds downloaded (Discogs) data for the artist; the multiple-artist
        /// editor marks it.
        /// </summary>
        public bool IsDownloaded { get; set; }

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

        /// <summary>
        /// Set when the artist's data were edited and wait to be saved.
        /// </summary>
        public bool IsChanged { get; set; }


        /// <summary>
        /// An id to look the artist up by in the picture download (used instead of the name when set).
        /// </summary>
        public string ArtistIdSearch { get; set; }

        /// <summary>
        /// The formed (born) date when known, else the year, else empty.
        /// </summary>
        public string FormattedFormedString => !string.IsNullOrEmpty(FormedDate) ? FormedDate : Formed > 0 ? Formed.ToString() : string.Empty;

        /// <summary>
        /// The country line of the artist tile. Empty (the line hidden) when the artist view is grouped by country,
        /// because the group header already names it.
        /// </summary>
        public string CountryStringWithArtistGroup =>
            HeliumGlobal.Instance.ArtistGroupMode == ArtistGroupModes.Country ? string.Empty : Country ?? string.Empty;

        /// <summary>
        /// The disbanded (died) date when known, else the year, else empty.
        /// </summary>
        public string FormattedDisbandedString => !string.IsNullOrEmpty(DisbandedDate) ? DisbandedDate : Disbanded > 0 ? Disbanded.ToString() : string.Empty;

        /// <summary>
        /// A person's age in years: from the year born to the year died, or to this year; null for a
        /// group or when the year born is unknown.
        /// </summary>
        public int? CurrentAge => IsArtist && Formed > 0 ? (Disbanded > 0 ? Disbanded : System.DateTime.Now.Year) - Formed : null;

        /// <summary>
        /// The age is that at death.
        /// </summary>
        public bool IsDeceasedAge => Disbanded > 0;

        /// <summary>
        /// The star image for the rating, as HeliumAlbum.RatingFilename.
        /// </summary>
        public string RatingFilename => HeliumGlobal.Instance.UseLightTheme
            ? $"/ImagesDark/a{TalrofenHelpers.DownsizeRating(Rating):D4}.png"
            : $"/Images/a{TalrofenHelpers.DownsizeRating(Rating):D4}.png";

        public NeonScriptArtist ToScriptArtist()
            => new NeonScriptArtist
            {
                ArtistId = ArtistId,
                ArtistName = ArtistName,
                Country = Country,
                CountryId = CountryId,
                ArtistSortOrder = ArtistSortOrder,
                ArtistPicturePath = ArtistPicturePath,
                Formed = Formed,
                Disbanded = Disbanded,
                ArtistUrl = ArtistUrl,
                BornName = BornName,
                IsArtist = IsArtist,
                TotalItems = TotalItems,
                Rating = Rating,
                IsFavourite = IsFavourite,
                Biography = Biography,
                IsChanged = IsChanged,
                ArtistImage = ArtistImage,
                FormedDate = FormedDate,
                DisbandedDate = DisbandedDate,
            };

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
