using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Helium.App.Classes.BassHelpers;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Events;
using Helium.App.Models;
using Helium.App.ViewModels;

namespace Helium.App.UserControls.Player
{
    /// <summary>
    /// The main window's player bar over the one player (IBassPlayer): previous, play/pause, stop and next, the volume,
    /// the playing track's title, time and picture, and the default playlist tracks are added to.
    /// </summary>
    public partial class MainPlayerUserControl : UserControl
    {
        private MainVm _viewModel;
        private bool _initiated;

        public MainPlayerUserControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Raised by a click on the playing album's picture: the main window shows the visualizer view.
        /// </summary>
        public event Action ChangeToShaderViewAction;

        private static IBassPlayer Player => ServiceLocator.Instance.BassPlayer;

        public void SetViewModel(MainVm viewModel)
        {
            _viewModel = viewModel;
            DataContext = viewModel;
        }

        /// <summary>
        /// Once the player is initialised (Window_Loaded): the volume from the player, and the player's state changes,
        /// the play/pause key (PlayPauseMainPlayerEvent) and song changes shown here.
        /// </summary>
        public void InitiateMainPlayer()
        {
            VolumeSlider.Value = Player.Volume;
            if (_initiated)
            {
                return;
            }

            _initiated = true;
            var eventAggregator = ServiceLocator.Instance.EventAggregator;
            eventAggregator.Subscribe<PlayPauseMainPlayerEvent>(_ => GeneralAppHelpers.InvokeOnUiThread(PlayPause));
            eventAggregator.Subscribe<SongChangedEvent>(_ => GeneralAppHelpers.InvokeOnUiThread(UpdateTrackInformation));
            eventAggregator.Subscribe<StopMusicEvent>(_ => GeneralAppHelpers.InvokeOnUiThread(UpdateTrackInformation));
            UpdateTrackInformation();
        }

        /// <summary>
        /// Shows the default playlist (the one "add to default playlist" adds to), or that none is chosen.
        /// </summary>
        public Task SetupDefaultPlaylist()
        {
            DefaultPlaylistText.Text = HeliumGlobal.Instance.DefaultPlaylistId > 0 && !string.IsNullOrEmpty(HeliumGlobal.Instance.DefaultPlaylistName)
                ? HeliumGlobal.Instance.DefaultPlaylistName
                : TranslationHelper.GetString("NoDefaultPlaylistSelected");
            return Task.CompletedTask;
        }

        public void UpdatePlayerImageFromUri(Uri uri)
        {
            PlayerImage.Source = uri == null ? null : new BitmapImage(uri);
        }

        /// <summary>
        /// A web-radio stream has no length: the time played and the station's lines are shown.
        /// </summary>
        public void UpdatePlayerTimeFromStream()
        {
            var player = Player;
            TimeText.Text = GeneralAppHelpers.FormatTime((long)player.StreamerTimer);
            TitleText.Text = player.StreamPlayerInfoLine1;
            ArtistText.Text = player.StreamPlayerInfoLine2;
        }

        /// <summary>
        /// Shows the playing track's tempo, key and temperature (after an audio analysis has set them); callable from
        /// any thread.
        /// </summary>
        public void UpdatePitchAndInfoTexts()
        {
            GeneralAppHelpers.InvokeOnUiThread(() =>
            {
                var track = Player.CurrentTrack;
                InfoText.Text = track == null
                    ? string.Empty
                    : $"{track.Bpm:0.#} BPM  {track.InitialKey}  {track.Temperature}";
            });
        }

        private void UpdateTrackInformation()
        {
            var track = Player.CurrentTrack;
            TitleText.Text = track?.Title ?? string.Empty;
            ArtistText.Text = track?.Artist ?? string.Empty;
            TimeText.Text = track == null || Player.IsStopped ? string.Empty : GeneralAppHelpers.FormatTime((long)Player.SongLengthDouble);
            if (_viewModel != null)
            {
                _viewModel.IsPlaying = Player.IsPlaying;
            }

            UpdatePitchAndInfoTexts();
        }

        /// <summary>
        /// Pauses or resumes (a playing station through the sole player); a stopped player starts its current track again, or the play queue's active track (the
        /// queue restored at start-up).
        /// </summary>
        private void PlayPause()
        {
            var player = Player;
            if (player.PlayingStream)
            {
                player.PauseSole(true);
            }
            else if (player.IsStopped)
            {
                var track = player.CurrentTrack ?? ServiceLocator.Instance.PlayQueueBusiness.ActiveTrack;
                if (track != null)
                {
                    player.PlayTrack(track);
                }
            }
            else
            {
                player.Pause();
            }

            UpdateTrackInformation();
        }

        private void PlayPauseButton_OnClick(object sender, RoutedEventArgs e)
        {
            PlayPause();
        }

        /// <summary>
        /// Stops as the end of the play queue does: the player bar and the now-playing panes are cleared (MusicStopped).
        /// </summary>
        private void StopButton_OnClick(object sender, RoutedEventArgs e)
        {
            GeneralAppHelpers.GetMainWindow.ForceStopPlayback();
        }

        private void PreviousButton_OnClick(object sender, RoutedEventArgs e)
        {
            GeneralAppHelpers.GetMainWindow.PlayPreviousTrack();
        }

        private void NextButton_OnClick(object sender, RoutedEventArgs e)
        {
            GeneralAppHelpers.GetMainWindow.PlayNextTrack();
        }

        private void VolumeSlider_OnValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (_initiated)
            {
                Player.Volume = (int)e.NewValue;
            }
        }

        private void PlayerImageButton_OnClick(object sender, RoutedEventArgs e)
        {
            ChangeToShaderViewAction?.Invoke();
        }
    }
}
