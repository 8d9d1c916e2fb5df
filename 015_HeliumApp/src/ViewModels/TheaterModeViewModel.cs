using System.Threading.Tasks;
using Helium.App.Classes.BassHelpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Models.Helpers;
using Helium.App.Models.Types;
using Helium.App.UserControls;
using Telerik.Windows.Controls;

namespace Helium.App.ViewModels
{
    /// <summary>
    /// Theatre mode: the playing track (title, album, artist links, rating), the next track of the
    /// play queue and whether the player plays, read from the player.
    /// </summary>
    public class TheaterModeViewModel : ViewModelBase
    {
        private string _nextTrack = string.Empty;
        private HeliumTrack _track;
        private bool _isPlaying;

        /// <summary>The view's artist links, filled with the playing track's artists on each Update.</summary>
        public ArtistLinkUserControl AlbumArtistLinkControl { get; set; }

        public HeliumTrack Track
        {
            get => _track;
            private set
            {
                _track = value;
                OnPropertyChanged(() => Track);
                OnPropertyChanged(() => Title);
                OnPropertyChanged(() => Album);
                OnPropertyChanged(() => Rating);
            }
        }

        public string Title => _track?.Title ?? string.Empty;

        public string Album => _track?.Album ?? string.Empty;

        /// <summary>The playing track's rating in stars (0 to 5).</summary>
        public double Rating => _track == null ? 0 : TalrofenHelpers.DownsizeRating(_track.Rating) / 2.0;

        public string NextTrack
        {
            get => _nextTrack;
            set { _nextTrack = value; OnPropertyChanged(() => NextTrack); }
        }

        public bool IsPlaying
        {
            get => _isPlaying;
            set { _isPlaying = value; OnPropertyChanged(() => IsPlaying); }
        }

        public Task Update()
        {
            IBassPlayer player = ServiceLocator.Instance.BassPlayer;
            Track = player.CurrentTrack;
            if (AlbumArtistLinkControl != null)
            {
                AlbumArtistLinkControl.Artists = _track?.Artists;
            }
            UpdatePlayerState();
            return Task.CompletedTask;
        }

        public void UpdatePlayerState()
        {
            IsPlaying = ServiceLocator.Instance.BassPlayer.IsPlaying;
        }
    }
}
