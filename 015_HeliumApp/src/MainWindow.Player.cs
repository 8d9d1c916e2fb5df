using System;
using System.Threading.Tasks;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Events;
using Helium.App.Models;
using Helium.App.Models.Interfaces;
using Helium.App.Models.Types;

namespace Helium.App
{
    /// <summary>
    /// The main window's members its other parts call: the player bar's state, the pending tag jobs and the views'
    /// refresh after a song change or added files.
    /// </summary>
    public partial class MainWindow
    {
        /// <summary>
        /// How far the now-playing update got (HeliumGlobal.CurrentOperationPhase, sent with an error report).
        /// </summary>
        private enum InternalUpdatePhases
        {
            EnterUpdateInternal = 1,
            AfterLyrics,
            AfterBiography,
            AfterReadData,
            AfterNowPlayingInformationLoad,
            AfterBiographyUpdate,
            UpdateComplete
        }


        // The player's position and the waveform follow these (on pool threads; they hand over to the UI thread).
        private System.Threading.Timer _playerTicker;
        private System.Threading.Timer _waveFormTicker;

        /// <summary>
        /// Window_Loaded, after the player is initialised: the player asks the play queue for the next track, and its
        /// song changes, subtrack changes, end and state changes reach the window; the tickers start (the player's
        /// each second, as its play ticker counts seconds). The play queue and its position are kept when the window
        /// closes.
        /// </summary>
        private void SetupBassEvents()
        {
            _player.GetNextTrackFunc = GetNextActiveTrack;
            _player.SongChangedAction += OnPlayerSongChanged;
            _player.SubtrackEndedAction += () => GeneralAppHelpers.InvokeOnUiThread(SyncRsbAndViews);
            _player.SongEndedAction += OnPlayerSongEnded;
            _player.StateChangedAction += () => GeneralAppHelpers.InvokeOnUiThread(() => ViewModel.IsPlaying = _player.IsPlaying);
            _player.StateChangedAction += () => GeneralAppHelpers.InvokeOnUiThread(() => EventAggregator.Publish(new PlayerStateChangedEvent()));

            _playerTicker = new System.Threading.Timer(UpdatePlayerTicker, null, 0, 1000);
            _waveFormTicker = new System.Threading.Timer(UpdateWaveFormTicker, null, 0, 50);
            Closed += (_, _) => SavePlayQueueState();
        }

        /// <summary>
        /// The play queue is stored for the active user and its position in the settings, which start-up applies.
        /// </summary>
        private void SavePlayQueueState()
        {
            HeliumGlobal.Instance.ActivePlayQueueIndex = PlayQueueBusiness.ActivePlayQueueIndex;
            HeliumGlobal.SaveSettings();
            PlayQueueBusiness.SavePlayQueueAsync().Wait();
        }

        /// <summary>
        /// A new track plays. When the player took it from GetNextTrackFunc (end of a track, crossfade) the play queue
        /// moves on to it; auto-enqueue tops the queue up; the side bar and views show it, the player bar is told
        /// (SongChangedEvent) and the lyrics, biography and review are loaded; then the now-playing panes follow
        /// (UpdateNowPlayingEvent).
        /// </summary>
        private void OnPlayerSongChanged(HeliumTrack track, bool forceChangeFile, bool viaNextPrev)
        {
            GeneralAppHelpers.InvokeOnUiThread(async () =>
            {
                if (track != null && ReferenceEquals(track, PlayQueueBusiness.GetNextTrack))
                {
                    PlayQueueBusiness.NextTrack();
                }

                _playQueue.UpdatePlayQueueAfterTrackChange();
                ViewModel.IsPlaying = _player.IsPlaying;
                SyncRsbAndViews();
                EventAggregator.Publish(new ScrollToActivePlayQueueTrackEvent());
                await EventAggregator.PublishAsync(new SongChangedEvent());
                await InternalUpdateNowPlayingInformationAsync();
                await EventAggregator.PublishAsync(new UpdateNowPlayingEvent());
            });
        }

        /// <summary>
        /// The last track played to its end: the player stops itself; the deferred stop clears the player bar and tells
        /// the views (MusicStopped).
        /// </summary>
        private void OnPlayerSongEnded()
        {
            if (GetNextActiveTrack() == null)
            {
                _deferedStopTimer.Start();
            }
        }

        /// <summary>
        /// Nothing playing: the position slider, time, titles and picture of the player bar are emptied.
        /// </summary>
        private void ClearPlayerUi()
        {
            PositionSlider.IsEnabled = false;
            PositionSlider.Value = 0;
            MainPlayer.TimeText.Text = string.Empty;
            MainPlayer.TitleText.Text = string.Empty;
            MainPlayer.ArtistText.Text = string.Empty;
            MainPlayer.InfoText.Text = string.Empty;
            MainPlayer.UpdatePlayerImageFromUri(null);
        }

        /// <summary>
        /// The player's position (seconds) on the slider and as the player's time text (elapsed or remaining).
        /// </summary>
        private void UpdatePlayerTimeVisually(double position)
        {
            var length = _player.SongLengthDouble;
            if (length > 0)
            {
                PositionSlider.Maximum = length;
                PositionSlider.IsEnabled = true;
            }

            PositionSlider.Value = Math.Max(0, Math.Min(position, PositionSlider.Maximum));
            MainPlayer.TimeText.Text = _player.VisualPositionDouble(position);
        }

        /// <summary>
        /// The deferred stop at a subtrack's end (from _deferedStopTimer, on a pool thread).
        /// </summary>
        private void ForceStopPlaybackSubtrack()
        {
            GeneralAppHelpers.InvokeOnUiThread(ForceStopPlayback);
        }

        /// <summary>
        /// Every half second one pending tag job is written, unless one is being written.
        /// </summary>
        private void OnPendingJobTimerTick(object sender, EventArgs e)
        {
            if (PendingJobQueue.Count > 0 && !PendingJobQueue.IsCommittingJobs)
            {
                PendingJobQueue.DequeueJobItem();
            }
        }

        /// <summary>
        /// Writes every pending tag job now (CommitPendingJobsEvent, e.g. before pictures are saved to the tags);
        /// with stopTimer the timer's one-at-a-time writing waits until the queue is empty.
        /// </summary>
        private async Task CommitPendingJobsAsync(bool stopTimer)
        {
            var timerWasRunning = _pendingJobTimer?.IsEnabled == true;
            if (stopTimer)
            {
                _pendingJobTimer?.Stop();
            }

            var queue = PendingJobQueue;
            await Task.Run(() =>
            {
                // A job of the playing file goes back to the end of the queue: one pass over the queue as it stands.
                var jobs = queue.Count;
                for (var i = 0; i < jobs && queue.Count > 0; i++)
                {
                    queue.DequeueJobItem();
                }
            }).ConfigureAwait(true);

            if (stopTimer && timerWasRunning)
            {
                _pendingJobTimer.Start();
            }
        }

        private async void CommitPendingJobsFireAndForget(bool stopTimer)
        {
            try
            {
                await CommitPendingJobsAsync(stopTimer);
            }
            catch (Exception ex)
            {
                _log.Error("CommitPendingJobs: " + ex.Message, ex);
            }
        }

        /// <summary>
        /// Files were added to the library: the active view reloads.
        /// </summary>
        private Task GenericViewRefresh() => NavigationService.GenericViewRefreshAsync();

        /// <summary>
        /// The song changed: the active view marks the new one.
        /// </summary>
        private void SyncViews() => NavigationService.OnSongChanged();
    }
}
