/*
 * Sets up the main window once it has loaded and handles what arrives from outside it afterwards.
 * OnLoaded gives the waveform, navigation bar, navigation service, right sidebar and player their
 * view model, host elements and callbacks. It then applies the saved color theme to the Telerik
 * palette and to application-wide brushes, and creates timers and job-queue hooks. A
 * window-message hook passes text forwarded to this window to HandleParameter, which queues a file
 * path for playback handling. Smaller helpers check the login on the dispatcher and use one-shot
 * DispatcherTimers to delay the startup guide, the migration prompt and waveform redraws after a
 * resize.
 */
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Types;
using Helium.App.Classes.BassHelpers;
using Helium.App.Dialogs;
using Helium.App.Helpers;
using Helium.App.Helpers.View;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Events;
using Helium.App.Infrastructure.Exceptions;
using Helium.App.Infrastructure.Interfaces;
using Helium.App.Infrastructure.Startup;
using Helium.App.Models;
using Helium.App.Models.Interfaces;
using Helium.App.UserControls;
using Helium.App.UserControls.MainNavBar;
using Helium.App.UserControls.MainRsb;
using Helium.App.UserControls.Player;
using Helium.App.UserControls.Views;
using Helium.App.ViewModels;
using Helium.Business.Interfaces;
using Helium.Core.Utils;
using Helium.SharedResources;
using Microsoft.Win32;
using System;
using System.IO;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;
using Telerik.Windows.Automation.Peers;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Input.Touch;

namespace Helium.App;

/// <summary>
///     Interaction logic for MainWindow.xaml
/// </summary>
public partial class MainWindow : RadWindow, IMainWindow, IViewModelAware<MainVm>, IViewModelEventAware, IEventAwareControl
{
    /// <summary>
    /// The child-control setup before the try block is not covered by its catch, so an exception
    /// there leaves OnLoaded without the error message or shutdown below.
    /// </summary>
    public void OnLoaded()
    {
        _log.Info("Init NewWaveform");
        // The waveform control gets a logger from the service locator, the shared view model and
        // OnWaveFormVisibility as its callback.
        NewWaveFormUserControl.Initialize(ServiceLocator.Instance.Resolve<Helium.Abstractions.Interfaces.ILog>(), ViewModel, OnWaveFormVisibility);

        _log.Info("Init Navbar");
        MainNavBar.SetViewModelAndRefs(ViewModel, NavColumn, TogglePlayerVisibility, ChangeViewByTag);

        _log.Info("Init NavigationService");
        var navigationService = ServiceLocator.Instance.NavigationService;
        // The navigation service needs the content host, the button-enabling callback and the
        // shader page before it can navigate anywhere.
        navigationService.SetContentHost(MainContentPresenter);
        navigationService.SetEnableNavigationButtonsAction(EnableNavigationButtons);
        navigationService.SetShaderPage(ShaderPage);

        _log.Info("Init RSB");
        // The right sidebar shares the same _playQueue instance and reports back through the
        // view-switching and docking callbacks.
        MainRsbControl.InitControl(ShaderPage, ChangeToAlbumsViewAction, _playQueue, ShowPlayQueueViewAction, OnPlayQueueDockedAction);
        
        _log.Info("Init MainPlayer");
        MainPlayer.SetViewModel(ViewModel);
        MainPlayer.ChangeToShaderViewAction += ShaderViewClick;

        _log.Info("OnLoad(1)");
        try
        {
            AutomationManager.AutomationMode = AutomationMode.Disabled;

            ViewModel.NowPlayingVisible = HeliumGlobal.Instance.RsbVisible;
            ViewModel.IsBusy = true;
            // SyncButtonsAction copies the navigation-menu and sidebar settings into the view
            // model; it is invoked later in this method, once before and once after the shortcuts
            // are bound.
            ViewModel.SyncButtonsAction += () =>
            {
                ViewModel.HideNavigationMenu = HeliumGlobal.Instance.HideNavigationMenu;
                ViewModel.RsbVisible = HeliumGlobal.Instance.RsbVisible;
            };
            ViewModel.StartMiniPlayerAction += GeneralPluginHelper.StartMiniplayer;
            ViewModel.SetNavbarWidthAction += () =>
            {
                ToggleNavigationPaneWidth(true);
            };
            ViewModel.ToggleViewsPaneAction += ToggleViewsPane;

            ContentGrid.Visibility = Visibility.Visible;
            Icon = new Image
            {
                Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("Icons/mainicon.ico", UriKind.Relative))
            };

            // The default themes are extracted before the configured theme file is loaded by name.
            HeliumThemeManager.ExtractDefaultThemes();

            var theme = HeliumThemeManager.LoadTheme(HeliumGlobal.Instance.ColorThemeFileName);
            HeliumGlobal.Instance.UseLightTheme = theme.IsLight;
            HeliumGlobal.Instance.ActiveTheme = theme;
            // LoadPreset replaces the palette colors with the light or dark variation, so every
            // theme override has to come after it.
            VisualStudio2013Palette.LoadPreset(theme.IsLight
                ? VisualStudio2013Palette.ColorVariation.Light
                : VisualStudio2013Palette.ColorVariation.Dark);

            // Each Telerik color in the theme is optional; a null value keeps the color the preset
            // supplied.
            if (theme.TelerikMain.HasValue)
                VisualStudio2013Palette.Palette.MainColor = theme.TelerikMain.Value;

            if (theme.TelerikPrimary.HasValue)
                VisualStudio2013Palette.Palette.PrimaryColor = theme.TelerikPrimary.Value;

            // AlternativeColor is always taken from the theme, and AccentMainColor below falls
            // back to SecondaryAccent when the theme has no Telerik accent.
            VisualStudio2013Palette.Palette.AlternativeColor = theme.AlternativeBg;

            if (theme.TelerikMouseOver.HasValue)
                VisualStudio2013Palette.Palette.MouseOverColor = theme.TelerikMouseOver.Value;

            if (theme.TelerikBasic.HasValue)
                VisualStudio2013Palette.Palette.BasicColor = theme.TelerikBasic.Value;

            if (theme.TelerikComplementary.HasValue)
                VisualStudio2013Palette.Palette.ComplementaryColor = theme.TelerikComplementary.Value;

            if (theme.TelerikStrong.HasValue)
                VisualStudio2013Palette.Palette.StrongColor = theme.TelerikStrong.Value;

            VisualStudio2013Palette.Palette.AccentMainColor = theme.TelerikAccentMain ?? theme.SecondaryAccent;

            if (theme.TelerikSelected.HasValue)
                VisualStudio2013Palette.Palette.SelectedColor = theme.TelerikSelected.Value;

            // The primary accent colors navigation and volume elements and the secondary accent
            // colors equalizer and progress elements, through resource keys that other views look
            // up.
            Application.Current.Resources["NavLineColor"] = theme.PrimaryAccent;
            Application.Current.Resources["VolumeColor"] = theme.PrimaryAccent;
            Application.Current.Resources["EqPreampColor"] = theme.PrimaryAccent;
            Application.Current.Resources["EqColor"] = theme.SecondaryAccent;
            Application.Current.Resources["TotalProgressColor"] = theme.SecondaryAccent;
            // Only the alpha is replaced: a secondary accent of (R, G, B) becomes 0xAA, R, G, B,
            // about 67% opacity.
            Application.Current.Resources["SelectedToolbuttonColor"] = Color.FromArgb(0xAA, theme.SecondaryAccent.R, theme.SecondaryAccent.G, theme.SecondaryAccent.B);
            Application.Current.Resources["SelectedToolbuttonBorderColor"] = theme.SecondaryAccent;
            var navLineColor = theme.PrimaryAccent;
            Application.Current.Resources["NavLineBrush"] = new SolidColorBrush(navLineColor);
            // Three weaker variants of the primary accent: alpha 0x66 (about 40%), 0x88 (about
            // 53%) and 0xAA (about 67%).
            Application.Current.Resources["NavLineBrush66"] = new SolidColorBrush(Color.FromArgb(0x66, navLineColor.R, navLineColor.G, navLineColor.B));
            Application.Current.Resources["NavLineBrush88"] = new SolidColorBrush(Color.FromArgb(0x88, navLineColor.R, navLineColor.G, navLineColor.B));
            Application.Current.Resources["NavLineBrushAA"] = new SolidColorBrush(Color.FromArgb(0xAA, navLineColor.R, navLineColor.G, navLineColor.B));

            // Horizontal gradient across the middle of the element, from the opaque accent on the
            // left to alpha 0x80 (about 50%) on the right.
            Application.Current.Resources["MatchScoreGradientBrush"] = new LinearGradientBrush
            {
                GradientStops = new GradientStopCollection
                {
                    new GradientStop(navLineColor, 0),
                    new GradientStop(Color.FromArgb(0x80, navLineColor.R, navLineColor.G, navLineColor.B), 1)
                },
                StartPoint = new Point(0, 0.5),
                EndPoint = new Point(1, 0.5)
            };

            // Radial glow anchored at the top center, fading from alpha 0x33 (about 20%) to fully
            // transparent; the radii are relative, 0.6 of the width and 0.5 of the height.
            var insightsGlowBrush = new RadialGradientBrush(
                Color.FromArgb(0x33, navLineColor.R, navLineColor.G, navLineColor.B),
                Color.FromArgb(0x00, navLineColor.R, navLineColor.G, navLineColor.B))
            {
                Center = new Point(0.5, 0),
                GradientOrigin = new Point(0.5, 0),
                RadiusX = 0.6,
                RadiusY = 0.5
            };
            Application.Current.Resources["InsightsGlowBrush"] = insightsGlowBrush;

            Application.Current.Resources["VolumeBrush"] = new SolidColorBrush(navLineColor);

            // Without a playing-track color in the theme, none of the three playing-track brushes
            // is assigned here.
            if (theme.PlayingTrackColor.HasValue)
            {
                var playingTrackColor = theme.PlayingTrackColor.Value;
                Application.Current.Resources["PlayingTrackBgBrush"] = new SolidColorBrush(Color.FromArgb(0xAA, playingTrackColor.R, playingTrackColor.G, playingTrackColor.B));
                Application.Current.Resources["PlayingTrackBorderBrush"] = new SolidColorBrush(Color.FromArgb(0xFF, playingTrackColor.R, playingTrackColor.G, playingTrackColor.B));
                // The decimal alpha 68 equals 0x44, about 27% opacity.
                Application.Current.Resources["PlayingTrackBgTransparentBrush"] = new SolidColorBrush(Color.FromArgb(68, playingTrackColor.R, playingTrackColor.G, playingTrackColor.B));
            }

            Application.Current.Resources["InsightCardBg"] = new SolidColorBrush(theme.ThumbnailBottomBg);

            Application.Current.Resources["NavButtonHighlightBrush"] = new SolidColorBrush(StyleHelper.NavButtonBgColor);
            // LSB background
            Application.Current.Resources["LsbBgBrush"] = StyleHelper.LsbBgColor;

            VisualStudio2013Palette.Palette.FontSize = StyleHelper.DefaultFontSize;
            VisualStudio2013Palette.Palette.DisabledOpacity = 0.8;

            TouchManager.IsTouchEnabled = true;

            // The pending-job timer is only created and wired here; nothing in this method starts
            // it.
            _pendingJobTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(500) };
            _pendingJobTimer.Tick += OnPendingJobTimerTick;

            // System.Timers.Timer raises Elapsed on a thread-pool thread rather than the UI
            // thread; the handler stops the timer first, so each Start results in a single
            // ForceStopPlaybackSubtrack call 50 ms later.
            _deferedStopTimer = new System.Timers.Timer(50);
            _deferedStopTimer.Elapsed += (_, _) =>
            {
                _deferedStopTimer.Stop();
                ForceStopPlaybackSubtrack();
            };

            Header = HeliumSharedConstants.Application.Name;
            MainNavBar.HideShowNavButtons();

            // The header always ends with an edition suffix; e.g. a premium install shows the
            // application name followed by " - Premium version".
            if (!GeneralAppHelpers.IsPremiumVersion)
            {
                Header = $"{Header} - Free version";
            }
            else
            {
                Header = $"{Header} - Premium version";
            }

            if (!GeneralAppHelpers.IsPremiumVersion)
            {
                MainNavBar.SetPremiumState();
            }

            MainNavBar.AdjustNavigationBarIconSize();
            MainViewHelpers.RestoreMainWindowSize(this);

            // Any exception from SetNowPlayingState is discarded so that the rest of the window
            // setup still runs.
            try
            {
                SetNowPlayingState();
            }
            catch
            {
            }

            ViewModel.SyncButtonsAction();
            ViewModel.ShowAdvancedFilters = HeliumGlobal.Instance.ShowAdvancedFilters;
            ViewModel.ShowContentFilter = HeliumGlobal.Instance.ShowContentFilter;

            // The slider starts disabled at zero. The handler is added with handledEventsToo set
            // to true, so it runs even when the slider itself marks the mouse-down as handled; it
            // sets _dragStarted and sends the slider value to _player.Position.
            PositionSlider.IsEnabled = false;
            PositionSlider.Value = 0;
            PositionSlider.AddHandler(UIElement.PreviewMouseDownEvent, new RoutedEventHandler((_, _) =>
            {
                double t = PositionSlider.Value;
                _dragStarted = true;
                _player.Position = t;
            }), true);

            RegisterWindow(this);
            // Background jobs report tagged files through the event aggregator, so subscribers
            // learn of them without referencing the queue.
            PendingJobQueue.FileBackgroundTaggedAction += delegate(string filename)
            {
                EventAggregator.Publish<FileBackgroundTaggedEvent>(new FileBackgroundTaggedEvent
                {
                    Filename = filename
                });
            };
            PendingJobQueue.UpdateLastModifiedAction += delegate(string filename)
            {
                // A failure to update the stored modified date is logged as a warning and does not
                // propagate into the job queue.
                try
                {
                    TrackViewBusiness.UpdateLastModifiedForFilename(filename);
                }
                catch (Exception ex)
                {
                    _log.Warning($"UNABLE TO UPDATE MODIFIED DATE: {filename} {ex.Message}");
                }
            };
            // The lambda reads ActiveView at call time, so the view model always gets the view
            // that is current at that moment.
            ViewModel.GetActiveViewFunc += () => ActiveView;


            MainViewHelpers.BindShortCuts(this, ViewModel);

            ViewModel.SyncButtonsAction();

            // ContentGrid may not be measured yet; e.g. with a grid width of 0 and a main window
            // 1200 wide the fallback is 1200, and 0 when there is no main window.
            NewWaveFormUserControl.FallbackWidth = ContentGrid.ActualWidth > 0 ? ContentGrid.ActualWidth : Application.Current.MainWindow?.ActualWidth ?? 0;
        }
        catch (Exception ex)
        {
            // Any setup failure inside the try block ends the application after telling the user
            // and logging the exception.
            MessageBox.Show("Helium failed to show the main window. Please contact support for assistance.");
            _log.Error("Failed to open main window.", ex, false);
            Application.Current.Shutdown();
        }
    }

    /// <summary>
    /// Only a path to an existing file is acted on; it replaces the whole queued-file collection
    /// with a one-element collection before HandleQueuedFiles runs. Any other text is only logged.
    /// </summary>
    private void HandleParameter(string args)
    {
        _log.Info("#### HANDLE PARAMS: " + args);
        if (File.Exists(args))
        {
            GlobalState.QueuedFiles = [args];

            HandleQueuedFiles();
        }
    }

    private nint HandleMessages(IntPtr handle, int message, IntPtr wParameter, IntPtr lParameter, ref bool handled)
    {
        // GetMessage returns text only for messages that carry a forwarded argument; for every
        // other message the hook returns without setting handled, so normal window processing
        // continues.
        string text = SingleInstanceApp.UnsafeNative.GetMessage(message, lParameter);
        if (text != null)
        {
            if (System.Windows.Application.Current.MainWindow == null)
            {
                return IntPtr.Zero;
            }

            // A minimized window is restored and brought to the foreground before the forwarded
            // argument is processed.
            if (System.Windows.Application.Current.MainWindow.WindowState == WindowState.Minimized)
            {
                System.Windows.Application.Current.MainWindow.WindowState = WindowState.Normal;
            }

            SingleInstanceApp.UnsafeNative.SetForegroundWindow(
                new WindowInteropHelper(System.Windows.Application.Current.MainWindow).Handle);
            HandleParameter(text);
            handled = true;
        }

        return IntPtr.Zero;
    }

    private void UpdateWebServerStrings()
    {
        // Strings are built from translated text and the configured port; e.g. port 8080 gives
        // "Web server running on port 8080".
        ViewModel.StartWebServiceString =
            $"{TranslationHelper.GetString("RestartWebService", StringCasing.Normal)} on port {HeliumGlobal.Instance.WebservicePort}";
        ViewModel.OpenPortString =
            $"{TranslationHelper.GetString("OpenPortShort", StringCasing.Normal)} {HeliumGlobal.Instance.WebservicePort} {TranslationHelper.GetString("InFirewall", StringCasing.Normal)}";
        ViewModel.WebServerStartedString =
            $"Web server running on port {HeliumGlobal.Instance.WebservicePort}";
        // The started flag comes from RemoteApi.IsConnected, not from the strings above.
        ViewModel.WebServerStarted = RemoteApi.IsConnected;
    }

    private void SetLeftSidebar()
    {
        // The navigation pane width is set first with false, then the views pane is toggled.
        ToggleNavigationPaneWidth(false);
        ToggleViewsPane();
    }

    private void GetWindowAndInitBass(object sender)
    {
        // _window is assigned only when the sender is a RadWindow; the hook and InitBass below use
        // the application's main window instead.
        RadWindow radWindow = sender as RadWindow;
        if (radWindow != null)
        {
            _window = Window.GetWindow(radWindow);
        }

        if (System.Windows.Application.Current.MainWindow != null)
        {
            // With no main window, neither the message hook is added nor InitBass called. If
            // HwndSource.FromHwnd yields null, the hook is skipped but InitBass still runs.
            _windowHandle = new WindowInteropHelper(System.Windows.Application.Current.MainWindow).Handle;
            HwndSource.FromHwnd(WindowHandle)?.AddHook(HandleMessages);
            _player.InitBass(_windowHandle);
        }
    }

    private async Task<bool> LoginIfNeeded()
    {
        bool shutdownRequested = false;
        // CheckLogin runs on the dispatcher; the lambda sets the captured flag, and it is read
        // only after the dispatcher operation has been awaited.
        await GeneralAppHelpers.CurrentDispatcher.BeginInvoke(() =>
        {
            try
            {
                MainViewHelpers.CheckLogin(ViewModel);
            }
            catch (StartupException ex)
            {
                // Only CancelLogin hides the splash screen, shuts the application down and returns
                // true; a StartupException with any other reason is caught and the method returns
                // false.
                if (ex.Reason == StartupExceptionReason.CancelLogin)
                {
                    SplashScreenHelper.Hide();
                    _log.Info("User chose not to login. Performing controlled shutdown.");
                    System.Windows.Application.Current.Shutdown();
                    shutdownRequested = true;
                }
            }
        }, Array.Empty<object>());

        return shutdownRequested;
    }

    private void MainMenuDropDown_OnDropDownOpened(object sender, RoutedEventArgs e)
    {
        // Dismiss the one-time hint badge on first open, then never show it again.
        if (_mainMenuHintBadge is not null)
        {
            _mainMenuHintBadge.Visibility = Visibility.Collapsed;
        }

        // Settings are written only when the hint flag was still set, so later openings of the
        // menu do not save again.
        if (HeliumGlobal.Instance.ShowMainMenuHint)
        {
            HeliumGlobal.Instance.ShowMainMenuHint = false;
            HeliumGlobal.SaveSettings();
        }
    }

    private void ShowStartupGuideIfNeeded()
    {
        // Delay so the main window is fully settled and visible before the guide appears.
        var startupGuideTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(500) };
        // The tick stops the timer first, so the guide check runs exactly once, 500 ms after this
        // method is called.
        startupGuideTimer.Tick += (_, _) =>
        {
            startupGuideTimer.Stop();
            StartupGuideWindow.ShowStartupGuideIfNeeded(ViewModel);
        };
        startupGuideTimer.Start();
    }

    private void PerformHelium17Migration()
    {
        // Nothing is scheduled when an earlier upgrade is already recorded or no previous
        // installation is found.
        if (Helium17ImportHelper.VersionHasBeenUpgradedFrom17 ||
            !Helium17ImportHelper.Helium17Exists) return;
        var upgradedTimer = new DispatcherTimer
        {
            Interval = TimeSpan.FromMilliseconds(500)
        };
        upgradedTimer.Tick += (_, _) =>
        {
            upgradedTimer.Stop();
            // The upgrade file is written before the user is asked, whatever the answer turns out
            // to be.
            Helium17ImportHelper.WriteVersion16UpgradeFile();
            if (MigrateOldVersionWindow.ConfirmMigrateFromOldVersion())
            {
                ViewModel.MigrateFromHelium17Command.Execute(null);
            }
        };
        upgradedTimer.Start();
    }

    private void SetupResizeTimer()
    {
        // The timer is only created here. Each tick stops it, so one Start gives a single redraw
        // 250 ms later.
        _resizeTimer = new DispatcherTimer
        {
            Interval = TimeSpan.FromMilliseconds(250)
        };

        _resizeTimer.Tick += (_, _) =>
        {
            _resizeTimer.Stop();
            // The pending-size flag is cleared before the forced redraw, which takes the player's
            // calculated mixer position as its position source.
            NewWaveFormUserControl.SetHasPendingSizeChange(false);
            NewWaveFormUserControl.PerformDrawWaveForm(true, _player.GetCalculatedMixerPosition);
        };
    }

    private void PerformRestoreLastView()
    {
        try
        {
            MainViewHelpers.RestoreLastView();
        }
        catch
        {
            // If restoring the last view throws, the albums view opens unfiltered
            // (NavFilterTypes.None) and a warning is logged.
            ShowAlbumsView(new NavFilterArguments { FilterTypes = NavFilterTypes.None }, true);
            _log.Warning("Error restoring last view");
        }
    }
}
