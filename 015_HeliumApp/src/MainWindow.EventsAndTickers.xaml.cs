/*
 * Handles application events and periodic ticks for the main window. Event handlers refresh views,
 * show desktop alerts, update the status bar and commit pending jobs, sending UI changes through
 * the dispatcher. OnApplyTemplate looks up named template parts, builds the tag downloader, plugin
 * and cast menus, and wires their handlers. The player and waveform tickers read from the shared
 * static player and push position to lyrics, the remote API and the UI on the UI thread. The
 * slider drag handlers set a flag that makes the player ticker skip position updates while the
 * user holds the thumb.
 */
using Helium.App.Classes.BassHelpers;
using Helium.App.Helpers;
using Helium.App.Helpers.View;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Events;
using Helium.App.Infrastructure.Interfaces;
using Helium.App.Models;
using Helium.App.Models.Interfaces;
using Helium.App.Models.Types;
using Helium.App.UserControls;
using Helium.App.UserControls.Views;
using Helium.App.ViewModels;
using Helium.Business;
using Helium.Business.Interfaces;
using System;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Grid = System.Windows.Controls.Grid;
using MessageBox = System.Windows.MessageBox;
using MouseEventArgs = System.Windows.Input.MouseEventArgs;
using Orientation = System.Windows.Controls.Orientation;
using WButton = Telerik.Windows.Controls.RadButton;
using WSlider = Telerik.Windows.Controls.RadSlider;
using Helium.Abstractions.Interfaces.Upnp;
using Image = System.Windows.Controls.Image;

namespace Helium.App;

public partial class MainWindow : Telerik.Windows.Controls.RadWindow, IMainWindow, IViewModelAware<MainVm>, IViewModelEventAware, IEventAwareControl
{
    /// <summary>
    /// Resolved once from the service locator and shared by every MainWindow instance.
    /// </summary>
    private static readonly IBassPlayer _player = ServiceLocator.Instance.BassPlayer;

    #region Eventhandlers

    private async Task OnFilesAdded(FilesAddedEvent data)
    {
        _log.Warning("OnFilesAdded (MainWindow(0))");
        await GenericViewRefresh();
        _log.Warning("OnFilesAdded (MainWindow(1))");

        // The alert is raised only after the awaited view refresh completes, and it passes the
        // window's active state as its last argument.
        DesktopAlertService.ShowDesktopAlert(
            TranslationHelper.GetString("DAT_AddedFiles", StringCasing.Normal),
            GetAddUpdateInformation(),
            _isActive
        );
        _log.Warning("OnFilesAdded (MainWindow(2))");
    }

    private void OnUpdateStatus(UpdateStatusEvent data)
    {
        // make sure we are on the UI thread
        System.Windows.Application.Current.Dispatcher.InvokeAsync(() => StatusText.Text = data.Status);
    }

    private void OnAudioAnalysisProgress(AudioAnalysisProgressEvent data)
    {
        // Runs at Background priority so frequent progress updates yield to input and rendering.
        // N0 adds group separators with no decimals in the current culture, so 1234 of 5000 shows
        // as 1,234 / 5,000.
        System.Windows.Application.Current.Dispatcher.InvokeAsync(() => StatusText.Text = $"Audio Analysis: {data.Completed:N0} / {data.Total:N0}", System.Windows.Threading.DispatcherPriority.Background);
    }

    private async Task OnCommitPendingJobs(CommitPendingJobsEvent data)
    {
        // This check only logs when a commit is already running, and both paths below still run.
        if (PendingJobQueue.IsCommittingJobs)
        {
            _log.Debug("MainWindow: EventTypes.CommitPendingJobsFireAndForget: YES");
        }

        // When the publisher asks to wait, the commit is awaited here. Otherwise it is queued on
        // the dispatcher and the handler returns without waiting for it.
        if (data.WaitForAsync)
        {
            await CommitPendingJobsAsync(true);
            return;
        }

        // fire-and-forget
        System.Windows.Application.Current.Dispatcher.InvokeAsync(() => CommitPendingJobsFireAndForget(true), System.Windows.Threading.DispatcherPriority.Normal);
    }

    private async Task OnRefreshPlayQueue(RefreshPlayqueueEvent @event)
    {
        var _ = PlayQueueBusiness.GetPlayQueue();
        await RemoteApi.PublishPlayQueue();
    }

    /// <summary>
    /// This is async void because it is a plain event handler, so the raiser cannot observe an
    /// exception from the navigation call.
    /// </summary>
    private async void OnSearchExecuted(object sender, SearchExecutedEventArgs e)
    {
        await NavigationService.ShowSearchResultsFromSearchAsync(e.SearchText, -1, true);
    }

    #endregion Eventhandlers

    /// <summary>
    /// A plain title and id pair with no behaviour of its own.
    /// </summary>
    public class DropHelperClass
    {
        #region Class implementation

        public string Title { get; set; }
        public int Id { get; set; }

        #endregion Class implementation
    }

    #region Control Overrides

    public override void OnApplyTemplate()
    {
        // Each part is looked up by name and cast with as. A missing or differently typed part
        // gives null, and its wiring is skipped.
        base.OnApplyTemplate();
        
        _searchControl = GetTemplateChild("NewMainSearchUserControlTop") as NewMainSearchUserControl;

        _searchControl?.SearchExecuted += OnSearchExecuted;

        // TAG DOWNLOADER MENU ITEM
        _tagDownloaderMenuItem = GetTemplateChild("TagDownloaderMenuItem") as Telerik.Windows.Controls.RadMenuItem;
        if (_tagDownloaderMenuItem != null)
        {
            MenuBuilder.BuildTagDownloaderMenu(_tagDownloaderMenuItem,
                new Telerik.Windows.RadRoutedEventHandler(RefreshTagDownloaderOnClick),
                ViewModel);
        }

        // GENERAL PLUGINS MENU
        _generalPluginsMenuItem = GetTemplateChild("GeneralPluginsMenuItem") as Telerik.Windows.Controls.RadMenuItem;
        if (_generalPluginsMenuItem != null)
        {
            MenuBuilder.BuildGeneralPluginsMenu(_generalPluginsMenuItem,
                new Telerik.Windows.RadRoutedEventHandler(GeneralPluginItemOnClick));
        }

        _mainMenuDropDown = GetTemplateChild("MainMenuDropDownButton") as Telerik.Windows.Controls.RadDropDownButton;
        _mainMenuHintBadge = GetTemplateChild("MainMenuHintBadge") as System.Windows.Shapes.Ellipse;
        // The hint badge follows the global ShowMainMenuHint setting each time the template is
        // applied.
        if (_mainMenuHintBadge != null)
            _mainMenuHintBadge.Visibility = HeliumGlobal.Instance.ShowMainMenuHint
                ? System.Windows.Visibility.Visible
                : System.Windows.Visibility.Collapsed;

        if (_mainMenuDropDown != null)
            _mainMenuDropDown.DropDownOpened += MainMenuDropDown_OnDropDownOpened;

        _lsbPaneButton = GetTemplateChild("LsbPaneButton") as ToggleButton;
        _rsbPaneButton = GetTemplateChild("RsbPaneButton") as ToggleButton;

        _avatarUserControl = GetTemplateChild("AvatarUserControl") as AvatarUserControl;

        _remoteMenuItem = GetTemplateChild("RemoteMenuItem") as Telerik.Windows.Controls.RadMenuItem;
        if (_remoteMenuItem != null)
            _remoteMenuItem.Click += async (_, _) => await RestartRemoteApiAsync();
        _backupSeparator = GetTemplateChild("BackupSeparator") as Telerik.Windows.Controls.RadMenuSeparatorItem;
        _remoteSeparator = GetTemplateChild("RemoteSeparator") as Telerik.Windows.Controls.RadMenuSeparatorItem;

        var retrainMenuItem = GetTemplateChild("RetrainTemperatureModelMenuItem") as Telerik.Windows.Controls.RadMenuItem;
        if (retrainMenuItem != null)
        {
            retrainMenuItem.Visibility = Visibility.Visible;
            // Retrains the temperature model on the tracks selected in the active view.
            retrainMenuItem.Click += (_, _) => new Helium.App.Features.TemperatureModel.RetrainTemperatureModelWindow([.. SelectedNeonTracks]) { Owner = this }.ShowDialog();
        }

        // The cast menu is shown and bound only when the UPnP cast feature toggle is on; otherwise
        // it keeps its template visibility.
        if (Helium.App.Classes.ActiveFeatures.FeatureTogglerValues.UpnpCastEnabled)
        {
            var castToMenuItem = GetTemplateChild("CastToMenuItem") as Telerik.Windows.Controls.RadMenuItem;
            if (castToMenuItem != null)
            {
                castToMenuItem.Visibility = Visibility.Visible;
                CastToMenuBinder.Bind(castToMenuItem, ViewModel.CastTo);
            }
        }

        // Lets the view model open the main menu. The null-conditional assignment does nothing if
        // the drop-down part was not found.
        ViewModel.ShowMainMenuAction = () => _mainMenuDropDown?.IsOpen = true;
    }
    #endregion Control Overrides

    #region Private methods
    private void SyncRsbAndViews()
    {
        // The right sidebar controls are updated for the new song before the views are synced.
        MainRsbControl.UpdateControlsOnSongChanged();
        SyncViews();
    }

    private void SyncVisualEffectsAsync()
    {
        // Copies the navigation menu and right sidebar visibility from the global settings into
        // the view model.
        ViewModel.HideNavigationMenu = HeliumGlobal.Instance.HideNavigationMenu;
        ViewModel.RsbVisible = HeliumGlobal.Instance.RsbVisible;
    }

    private void Animation_Completed() => ToggleNavigationPaneWidth(true);

    /// <summary>
    /// The timer is stopped first, so each start yields a single stop of the subtrack playback.
    /// </summary>
    private void Timer_Elapsed(object sender, ElapsedEventArgs e)
    {
        _deferedStopTimer.Stop();
        ForceStopPlaybackSubtrack();
    }

    private void OnPositionSliderDragStarted(object sender, RoutedEventArgs e)
    {
        var value = PositionSlider.Value;
        // Setting the flag stops UpdatePlayerTicker from moving the slider, and the player seeks
        // to the slider value at the start of the drag.
        _dragStarted = true;
        _player.Position = value;
    }

    /// <summary>
    /// The thumb is let go (or the bar clicked): the player seeks to where the slider is and the ticker moves it again.
    /// </summary>
    private void OnPositionSliderMouseUp(object sender, MouseButtonEventArgs e)
    {
        _dragStarted = false;
        _player.Position = PositionSlider.Value;
    }

    private void HandleSongUnderCursor(string filename)
    {
        // Only publishes the filename; subscribers decide what tagging work follows.
        EventAggregator.Publish(new FileBackgroundTaggedEvent { Filename = filename });
    }

    private void HandleLastModifiedDate(string filename)
    {
        // A failure is logged as a warning and swallowed, so the caller carries on.
        try
        {
            TrackViewBusiness.UpdateLastModifiedForFilename(filename);
        }
        catch (Exception ex)
        {
            _log.Warning("UNABLE TO UPDATE MODIFIED DATE: " + filename + " " + ex.Message);
        }
    }

    private void UpdatePlayerTicker(object sender)
    {
        // Streams take their own path and skip the closing and stopped checks below; the player counts their time.
        if (_player.PlayingStream)
        {
            _player.UpdatePlayerTicker();
            GeneralAppHelpers.InvokeOnUiThread(MainPlayer.UpdatePlayerTimeFromStream);
            return;
        }

        if (!IsClosing && !_player.IsStopped)
        {
            _player.UpdatePlayerTicker();
            var positionAsDouble = _player.MixerPositionAsDouble;

            // While paused, the player's Position is used instead of the mixer position.
            if (_player.IsPaused)
            {
                positionAsDouble = _player.Position;
            }

            // Player state is read on the ticker thread before switching threads. The captured
            // position therefore keeps this tick's value even if the player moves on.
            GeneralAppHelpers.InvokeOnUiThread(async () =>
            {
                CurrentLyricsViewModel.UpdateLyricsTime(positionAsDouble);

                if (HeliumGlobal.Instance.ScrollWindowTitle)
                {
                    try
                    {
                        ScrollWindowTitle();
                    }
                    catch
                    {

                    }
                }

                // During a drag, lyrics and the title still update, but the remote position and
                // the on-screen time are left as the user has them.
                if (_dragStarted)
                    return;

                await RemoteApi.PublishPlayerPosition(positionAsDouble);
                UpdatePlayerTimeVisually(positionAsDouble);
            });
        }
    }

    private void UpdateWaveFormTicker(object sender)
    {
        // Uses the same closing and stopped guards as the player ticker. The mixer position is
        // computed before switching to the UI thread, and the waveform is redrawn with false as
        // its first argument.
        if (!IsClosing && !_player.IsStopped)
        {
            var position = _player.GetCalculatedMixerPosition;

            GeneralAppHelpers.InvokeOnUiThread(() =>
            {
                NewWaveFormUserControl.PerformDrawWaveForm(false, position);
            });
        }
    }

    private void HandleAlbumPictureChanged(int albumId)
    {
        // The picture change is ignored unless a track is playing and it belongs to the changed
        // album.
        if (_player.IsStopped)
            return;
        if (_player.CurrentTrack == null || _player.CurrentTrack.AlbumId != albumId)
            return;
        var val = PictureCache.GetAlbumPictureCacheFilename(_player.CurrentTrack.AlbumId);

        // A null cache filename leaves both images unchanged.
        if (val == null)
            return;

        // RelativeOrAbsolute accepts either a full path or a relative one.
        var playerImage = new Uri(val, UriKind.RelativeOrAbsolute);
        // Errors are logged as warnings. If the player update throws, the nav bar image is not
        // updated.
        try
        {
            MainPlayer.UpdatePlayerImageFromUri(playerImage);
            MainNavBar.UpdatePlayerImageFromUri(playerImage);
        }
        catch (Exception e)
        {
            _log.Warning("Error in HandleAlbumPictureChanged: " + e.Message);
        }
    }
    
    private IActiveView GetActiveView() => ActiveView;
    private HeliumTrack GetNextActiveTrack()
    {
        // With RepeatTrack on, the active track is returned again; otherwise the next track in the
        // queue is returned.
        return !HeliumGlobal.Instance.RepeatTrack ? PlayQueueBusiness.GetNextTrack : PlayQueueBusiness.ActiveTrack;
    }

    private void UpdatePositionSliderForCast(ICastToCoordinator castToCoordinator)
    {
        // Dispatcher.Invoke blocks the caller until the UI thread applies the change. Seeking
        // stays disabled while a cast seek or cast command is pending.
        Dispatcher.Invoke(() => PositionSlider.IsEnabled = !castToCoordinator.IsSeekPending && !castToCoordinator.IsCastCommandPending);
    }

    private void ClearPlaylist() => _playQueue.ClearPlayQueue();
    #endregion Private methods
}
