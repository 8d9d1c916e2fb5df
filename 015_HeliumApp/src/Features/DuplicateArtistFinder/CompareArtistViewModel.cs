/*
 * A bindable view model for one artist panel in the duplicate comparison. Each property stores its
 * value and raises a change notification on every set, with no equality check. Strings start empty
 * and Tracks starts as an empty collection, so bindings see non-null values before any artist is
 * loaded.
 */
using Helium.App.Models.Types;
using System.Collections.ObjectModel;
using Telerik.Windows.Controls;

namespace Helium.App.Features.DuplicateArtistFinder
{
    public class CompareArtistViewModel: ViewModelBase
    {
        private int _artistId;
        public int ArtistId
        {
            get => _artistId;
            set
            {
                _artistId = value;
                OnPropertyChanged(() => ArtistId);
            }
        }
        private string _artistName = string.Empty;
        public string ArtistName
        {
            get => _artistName;
            set
            {
                _artistName = value;
                OnPropertyChanged(() => ArtistName);
            }
        }

        private string _artistImage = string.Empty;
        public string ArtistImage
        {
            get => _artistImage;
            set
            {
                _artistImage = value;
                OnPropertyChanged(() => ArtistImage);
            }
        }

        private string _country = string.Empty;
        public string Country
        {
            get => _country;
            set
            {
                _country = value;
                OnPropertyChanged(() => Country);
            }
        }

        /// <summary>
        /// Replacing the whole collection raises Tracks. Adding to or removing from the existing
        /// collection raises the collection's own events instead.
        /// </summary>
        private ObservableCollection<HeliumTrack> _tracks = new();
        public ObservableCollection<HeliumTrack> Tracks
        {
            get => _tracks;
            set
            {
                _tracks = value;
                OnPropertyChanged(() => Tracks);
            }
        }
    }
}
