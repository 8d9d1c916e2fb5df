/*
 * Runs the main window's startup sequence after the window loads. It builds a business manager and
 * uses it to prepare audio, folders, database fixes and users, then logs in. It then loads custom
 * names, collections, analysis settings, caches, the play queue, events, the toolbar and timers,
 * and finally marks the app as loaded. Each stage sets a local phase counter before it runs, so
 * one catch can report which stage failed, log it and shut the application down. The steps are
 * awaited one after another, so each stage sees the results of the stages before it.
 */
using System.Diagnostics;
using System.Windows;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Interfaces;
using Helium.App.Infrastructure.Startup;
using Helium.App.Models;
using Helium.Business;

namespace Helium.App;

public partial class MainWindow : IMainWindow
{
    /// <summary>
    /// Because the method is async void and nothing awaits it, the catch at the end is the only
    /// place its failures are handled; without a view model it does nothing at all.
    /// </summary>
    private async void Window_Loaded(object sender)
    {
        // Holds the number of the last stage entered, for the error log; for example, an exception
        // thrown by the disk space check leaves phase at 3.
        var phase = 0;
        if (ViewModel == null)
            return;

        _log.Info(nameof(Window_Loaded));
        try
        {
            // The same manager is reused later for the database fix, user loading, custom type and
            // field names, and album repair.
            var manager = GeneralBusiness.GeneralBusinessFactory(ConnectionProps, _log, FromGenerator);
            _log.Debug("ElapsedLoaded: " + GlobalTimer.Instance.ElapsedMilliseconds);
            ClearPlayerUi();
            OnWaveFormVisibility(HeliumGlobal.Instance.ShowWaveForm);
            ViewModel.IsPlaying = false;
            phase = 1;
            GetWindowAndInitBass(sender);
            phase = 2;
            GeneralToolHelpers.AssignFolders();
            phase = 3;
            MainViewHelpers.CheckDiskSpace();
            phase = 4;
            manager.FixPostgreIterator();

            phase = 5;
            await manager.PopulateUserManagerAsync(UserManager);
            phase = 6;
            // When login calls for a restart, returning here skips every later stage, so AppLoaded
            // stays false.
            var isRestart = await LoginIfNeeded();
            if (isRestart)
                return;

            phase = 7;
            manager.LoadCustomReleaseTypes();
            manager.LoadCustomFieldNames();
            CustomColumnNamesVm.Instance.UpdateCustomNames();
            ColumnNames.UpdateCustomNames();
            StyleHelper.GenerateBrushes();

            phase = 8;
            ViewModel.ToolbarDock = HeliumGlobal.Instance.ToolbarDock;
            // The handler is attached after ToolbarDock is assigned, so that assignment does not
            // reach OnViewModelPropertyChanged.
            ViewModel.PropertyChanged += OnViewModelPropertyChanged;
            ViewModel.ActiveUserVisualName = HeliumGlobal.Instance.ActiveUserVisualName;
            await this.AlbumViewBusiness.PopulateAlbumCollectionsAsync();
            await this.TrackViewBusiness.PopulateVolumeCollectionsAsync();

            phase = 9;
            // Copies the on-play analysis settings into the global instance; the AutoAudioAnalysis
            // flag set here is read later to decide whether background analysis starts.
            HeliumGlobal.Instance.SetAutoCalculateBpmOnPlay(CommonSettings.CalcBpmOnPlay);
            HeliumGlobal.Instance.SetCalculateTemperatureOnPlay(CommonSettings.CalcTemperatureOnPlay);
            HeliumGlobal.Instance.SetCalculateKeyOnPlay(CommonSettings.CalcKeyOnPlay);
            HeliumGlobal.Instance.SetAutoAudioAnalysis(CommonSettings.AutoAudioAnalysis);

            await MainViewHelpers.RepairAbums(manager);

            phase = 10;
            double scaleFactor;

            try
            {
                var source = PresentationSource.FromVisual(this);
                // M11 is the horizontal device scale; at 150% display scaling it is 1.5. If the
                // window has no presentation source or composition target yet, the
                // null-conditional chain yields 1.0.
                scaleFactor = source?.CompositionTarget?.TransformToDevice.M11 ?? 1.0;
                HeliumGlobal.Instance.FontScaleFactor = scaleFactor;
            }
            catch (Exception ex)
            {
                _log.Warning("Error setting font scale factor: " + ex.Message);
                HeliumGlobal.Instance.FontScaleFactor = 1.0;
                // Default scale factor if unable to determine
            }

            phase = 11;
            UpdateWebServerStrings();
            phase = 12;
            SetLeftSidebar();

            phase = 13;
            await MainWindowUtils.EnsureDefaultPlayQueueAsync();

            phase = 14;
            ExtendedLoggingImage.Visibility = HeliumGlobal.Instance.ExtendedLogging
                ? Visibility.Visible
                : Visibility.Collapsed;

            ViewModel.ShowWaveFormMenuItem = HeliumGlobal.Instance.ShowWaveForm;
            phase = 15;
            SplashScreenHelper.ShowText(TranslationHelper.GetString("CachingTracks", StringCasing.Normal));
            await MainViewHelpers.OptimizeDatabaseOnStartup();

            phase = 16;
            // One stopwatch is restarted between steps, so each logged figure covers only the step
            // just before it.
            var cachingStopwatch = new Stopwatch();
            cachingStopwatch.Start();
            await MainViewHelpers.PreloadCacheData();

            phase = 17;
            this._log.Debug("Cache tracks took: " + cachingStopwatch.ElapsedMilliseconds);
            cachingStopwatch.Restart();

            // map artists to tracks
            await TrackViewBusiness.MapArtistsToTracksAsync();
            // Runs only after the awaited mapping has finished, so the completion mark never comes
            // before the mappings exist.
            TrackViewBusiness.MarkStartupMappingsComplete();

            phase = 18;
            this._log.Debug("MapTracks: " + cachingStopwatch.ElapsedMilliseconds);
            cachingStopwatch.Restart();

            // The orchestrator call is not awaited, so startup continues while analysis runs.
            if (HeliumGlobal.Instance.AutoAudioAnalysis)
                StartAudioAnalysisOrchestratorAsync();


            SplashScreenHelper.ShowText(TranslationHelper.GetString("ReadingPlayQueue", StringCasing.Normal));

            await ViewModel.InitPlayQueueAsync();
            phase = 19;
            SubscribeToEvents();
            phase = 20;
            PerformRestoreLastView();
            phase = 21;
            // Applies the saved active queue index only after InitPlayQueueAsync has loaded the
            // queues.
            PlayQueueBusiness.SetActivePlayQueueIndex(HeliumGlobal.Instance.ActivePlayQueueIndex);

            phase = 22;
            cachingStopwatch.Restart();
            SetupBassEvents();
            phase = 23;
            this._log.Debug("SetupBassEvents: " + cachingStopwatch.ElapsedMilliseconds);
            cachingStopwatch.Restart();

            SetupResizeTimer();
            UpdateStatusBar("");

            phase = 24;
            // The splash screen is hidden before the dirty-item check, so any prompts from that
            // check are not covered by it.
            SplashScreenHelper.Hide();
            await MainViewHelpers.CheckDirtyItemsAsync();
            phase = 25;
            if (HeliumGlobal.Instance.UseGlobalHotkeys)
                MainViewHelpers.RegisterHotkeys(ViewModel);

            phase = 26;
            ServiceLocator.Instance.ExternalApplicationsService.Load();

            phase = 27;
            cachingStopwatch.Restart();
            MainPlayer.InitiateMainPlayer();

            cachingStopwatch.Restart();
            phase = 28;
            this._log.Debug("PluginMenues: " + cachingStopwatch.ElapsedMilliseconds);
            cachingStopwatch.Restart();

            phase = 29;
            await MainViewHelpers.CheckForUpdates();
            phase = 30;
            ViewModel.ClearPlayQueueAction = ClearPlayQueue;
            MainNavBar.UpdateNavigationBarLayout();

            ViewModel.IsVisPluginActive = false;
            ViewModel.IsBusy = false;
            ContentGrid.Visibility = Visibility.Visible;
            HandlePlayQueueEmbedding(false);

            phase = 31;
            phase = 32;
            this._log.Debug("HandlePlayQueueEmbedding: " + cachingStopwatch.ElapsedMilliseconds);
            cachingStopwatch.Restart();
            ViewModel.IsPremium = GeneralAppHelpers.IsPremiumVersion;
            MainToolbar.BuildToolbar(ViewModel, this.ButtonStyle);
            ApplyToolbarDock(ViewModel.ToolbarDock);

            // These menu items and separators are shown only for the premium version;
            // null-conditional assignment skips any control that is null.
            _remoteMenuItem?.Visibility = ViewModel.IsPremium ? Visibility.Visible : Visibility.Collapsed;
            _backupSeparator?.Visibility = ViewModel.IsPremium ? Visibility.Visible : Visibility.Collapsed;
            _remoteSeparator?.Visibility = ViewModel.IsPremium ? Visibility.Visible : Visibility.Collapsed;

            ViewModel.ForceUpdatePlayerImageAction += ForceUpdatePlayerImageAction;

            phase = 32;
            await MainPlayer.SetupDefaultPlaylist();

            phase = 33;
            var timerElapsed = GlobalTimer.Instance.ElapsedMilliseconds;
            _log.Debug("StartupTime: " + timerElapsed);
            BringToFront();

            PerformHelium17Migration();

            phase = 34;
            ShowStartupGuideIfNeeded();

            // The timer is started only when it is not already enabled.
            if (!_pendingJobTimer.IsEnabled)
                _pendingJobTimer.Start();

            MainRsbControl.InitControlOnWindowLoad();

            HandleQueuedFiles();
            phase = 35;
            // The server starts only when it is enabled in settings and the version is premium;
            // its task is not awaited.
            if (HeliumGlobal.Instance.McpServerEnabled && ViewModel.IsPremium)
                McpServerHost.StartAsync();

            // Reports the time measured by the application's main stopwatch, then stops it so the
            // startup figure is not extended.
            _log.Info($"Total app start took: {((App) Application.Current).MainStopWatch.ElapsedMilliseconds}ms");
            ((App) Application.Current).MainStopWatch.Stop();

            _searchControl?.Visibility = Visibility.Visible;
            ViewModel.AppLoaded = true;

            if (_lsbPaneButton is not null)
                _lsbPaneButton.Visibility = Visibility.Visible;
            if (_rsbPaneButton is not null)
                _rsbPaneButton.Visibility = Visibility.Visible;

            _avatarUserControl.Init(ViewModel);
        }
        catch (Exception ex)
        {
            // Shows the exception message and, when there is one, the inner exception message.
            MessageBox.Show($"Helium failed to show the main window. Please contact support for assistance.\n\nInternal message:\n {ex.Message}\n{ex.InnerException?.Message ?? string.Empty}");
            _log.Error("Failed to show main window. Phase:" + phase + ".\nM:" + ex.Message, ex);
            // After logging the phase, the application shuts down rather than leaving a partly
            // initialized window open.
            Application.Current.Shutdown();
        }
    }
}
