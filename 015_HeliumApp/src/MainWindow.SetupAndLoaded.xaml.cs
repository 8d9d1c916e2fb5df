/*
 * Sets up the main window in two stages. OnLoaded connects the child controls to the view model
 * and navigation service, applies the loaded colour theme to the Telerik palette and to
 * application-wide resources, creates timers and sets the header, and shuts the application down
 * if any step inside its try block throws. Window_Loaded then checks login, lays out the sidebar,
 * hooks the window procedure, initializes the player with the window handle, restores the last
 * view and hides the splash screen. Dialogs that must wait until the window has settled are raised
 * from one-shot DispatcherTimers. Strings arriving through the window hook are handed to
 * HandleParameter, which queues them if they name an existing file.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Threading;
using Helium.Abstractions.Types;
using Helium.App.Classes;
using Helium.App.Classes.BassHelpers;
using Helium.App.Dialogs;
using Helium.App.Helpers;
using Helium.App.Infrastructure;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Events;
using Helium.App.Infrastructure.Exceptions;
using Helium.App.Infrastructure.Interfaces;
using Helium.App.Infrastructure.Startup;
using Helium.App.Messages;
using Helium.App.Models;
using Helium.App.Models.Interfaces;
using Helium.App.UserControls;
using Helium.App.UserControls.MainNavBar;
using Helium.App.UserControls.MainRsb;
using Helium.App.UserControls.Player;
using Helium.App.UserControls.Views;
using Helium.App.ViewModels;
using Helium.App.ViewModels.Views;
using Helium.Business;
using Helium.Business.Interfaces;
using Helium.Core;
using Helium.SharedResources;
using Telerik.Windows.Automation.Peers;
using Telerik.Windows.Controls;
using Telerik.Windows.Input.Touch;
using AppSettings = Helium.App.ViewModels.AppSettings;
using DashboardContext = Helium.App.Dialogs.DashboardContext;
using MessageBox = System.Windows.MessageBox;
using Timer = System.Timers.Timer;

namespace Helium.App;

public partial class MainWindow : RadWindow, IMainWindow
{
    /// <summary>
    /// The control wiring before the try block is not guarded, so an exception there escapes
    /// OnLoaded instead of reaching the message-and-shutdown path at the end.
    /// </summary>
    public void OnLoaded()
    {
        _log.Info("Init NewWaveform");
        NewWaveFormUserControl.Initialize(_log, ViewModel);

        _log.Info("Init Navbar");
        MainNavBar.SetViewModelAndRefs(ViewModel, NavColumn, TogglePlayerVisibility, ChangeViewByTag);
        _log.Info("Init NavigationService");

        var navigationService = ServiceLocator.Instance.NavigationService;
        navigationService.SetContentHost(MainContentPresenter);
        navigationService.SetEnableNavigationButtonsAction(EnableNavigationButtons);
        navigationService.SetShaderPage(ShaderPage);

        _log.Info("Init RSB");
        MainRsbControl.InitControl(ShaderPage, ChangeToAlbumsViewAction, _playQueue, ShowPlayQueueViewAction,
            OnPlayQueueDockedAction);
        _log.Info("Init MainPlayer");
        MainPlayer.SetViewModel(ViewModel);

        MainPlayer.ChangeToShaderViewAction += ShaderViewClick;

        _log.Info("OnLoad(1)");
        try
        {
            AutomationManager.AutomationMode = AutomationMode.Disabled;
            ViewModel.NowPlayingVisible = HeliumGlobal.Instance.RsbVisible;
            ViewModel.IsBusy = true;
            // This copies the global HideNavigationMenu and RsbVisible flags into the view model,
            // and it is invoked twice further down in this method.
            ViewModel.SyncButtonsAction += () =>
            {
                ViewModel.HideNavigationMenu = HeliumGlobal.Instance.HideNavigationMenu;
                ViewModel.RsbVisible = HeliumGlobal.Instance.RsbVisible;
            };
            ViewModel.StartMiniPlayerAction += GeneralPluginHelper.StartMiniplayer;
            ViewModel.SetNavbarWidthAction += () => ToggleNavigationPaneWidth(true);
            ViewModel.ToggleViewsPaneAction += ToggleViewsPane;

            ContentGrid.Visibility = Visibility.Hidden;
            Icon = new Image
            {
                Source = new System.Windows.Media.Imaging.BitmapImage(
                    new Uri("Icons/mainicon.ico", UriKind.Relative))
            };

            // The default themes are extracted before LoadTheme reads the configured file name, so
            // the built-in theme files exist on disk first.
            HeliumThemeManager.ExtractDefaultThemes();
            var theme = HeliumThemeManager.LoadTheme(HeliumGlobal.Instance.ColorThemeFileName);
            HeliumGlobal.Instance.UseLightTheme = theme.IsLight;
            HeliumGlobal.Instance.ActiveTheme = theme;
            // The light or dark preset is loaded first, and the overrides below replace only the
            // colours the theme defines. AlternativeColor is always taken from AlternativeBg, and
            // AccentMainColor falls back to SecondaryAccent when TelerikAccentMain is null.
            VisualStudio2013Palette.LoadPreset(theme.IsLight
                ? VisualStudio2013Palette.ColorVariation.Light
                : VisualStudio2013Palette.ColorVariation.Dark);

            if (theme.TelerikMain.HasValue)
                VisualStudio2013Palette.Palette.MainColor = theme.TelerikMain.Value;
            if (theme.TelerikPrimary.HasValue)
                VisualStudio2013Palette.Palette.PrimaryColor = theme.TelerikPrimary.Value;
            VisualStudio2013Palette.Palette.AlternativeColor = theme.AlternativeBg;
            if (theme.TelerikMouseOver.HasValue)
                VisualStudio2013Palette.Palette.MouseOverColor = theme.TelerikMouseOver.Value;
            if (theme.TelerikBasic.HasValue)
                VisualStudio2013Palette.Palette.BasicColor = theme.TelerikBasic.Value;
            if (theme.TelerikComplementary.HasValue)
                VisualStudio2013Palette.Palette.ComplementaryColor = theme.TelerikComplementary.Value;
            if (theme.TelerikStrong.HasValue)
                VisualStudio2013Palette.Palette.StrongColor = theme.TelerikStrong.Value;
            VisualStudio2013Palette.Palette.AccentMainColor =
                theme.TelerikAccentMain ?? theme.SecondaryAccent;
            if (theme.TelerikSelected.HasValue)
                VisualStudio2013Palette.Palette.SelectedColor = theme.TelerikSelected.Value;

            Application.Current.Resources["NavLineColor"] = theme.PrimaryAccent;
            Application.Current.Resources["VolumeColor"] = theme.PrimaryAccent;
            Application.Current.Resources["EqPreampColor"] = theme.PrimaryAccent;
            Application.Current.Resources["EqColor"] = theme.SecondaryAccent;
            Application.Current.Resources["TotalProgressColor"] = theme.SecondaryAccent;
            // Alpha 170 of 255 makes the secondary accent about 67% opaque.
            Application.Current.Resources["SelectedToolbuttonColor"] = System.Windows.Media.Color.FromArgb(170,
                theme.SecondaryAccent.R, theme.SecondaryAccent.G,
                theme.SecondaryAccent.B);
            Application.Current.Resources["SelectedToolbuttonBorderColor"] = theme.SecondaryAccent;

            var accent = theme.PrimaryAccent;
            Application.Current.Resources["NavLineBrush"] = new System.Windows.Media.SolidColorBrush(accent);
            // The key suffixes match the hex alpha used: 0x66 = 102 (40%), 0x88 = 136 (about 53%),
            // 0xAA = 170 (about 67%), all over the primary accent's RGB.
            Application.Current.Resources["NavLineBrush66"] =
                new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(102, accent.R, accent.G,
                    accent.B));
            Application.Current.Resources["NavLineBrush88"] =
                new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(136, accent.R, accent.G,
                    accent.B));
            Application.Current.Resources["NavLineBrushAA"] =
                new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(170, accent.R, accent.G,
                    accent.B));
            // Both points sit at y 0.5, so the gradient runs horizontally from the full accent on
            // the left to alpha 128 (about 50%) on the right.
            Application.Current.Resources["MatchScoreGradientBrush"] = new System.Windows.Media.LinearGradientBrush(
                new System.Windows.Media.GradientStopCollection
                {
                    new(accent, 0),
                    new(System.Windows.Media.Color.FromArgb(128, accent.R, accent.G, accent.B), 1)
                },
                new System.Windows.Point(0, 0.5), new System.Windows.Point(1, 0.5));

            // The glow is centred on the top edge and fades from alpha 51 (20%) to fully
            // transparent, reaching 60% of the width and 50% of the height.
            var glow = new System.Windows.Media.RadialGradientBrush(
                System.Windows.Media.Color.FromArgb(51, accent.R, accent.G, accent.B),
                System.Windows.Media.Color.FromArgb(0, accent.R, accent.G, accent.B))
            {
                Center = new System.Windows.Point(0.5, 0.0),
                GradientOrigin = new System.Windows.Point(0.5, 0.0),
                RadiusX = 0.6,
                RadiusY = 0.5
            };
            Application.Current.Resources["InsightsGlowBrush"] = glow;

            Application.Current.Resources["VolumeBrush"] = new System.Windows.Media.SolidColorBrush(accent);

            // The playing-track brushes are replaced only when the theme defines a colour, so
            // otherwise the existing resource values stay. Their alphas are 170, 255 and 68 (about
            // 27%).
            if (theme.PlayingTrackColor.HasValue)
            {
                var pt = theme.PlayingTrackColor.Value;
                Application.Current.Resources["PlayingTrackBgBrush"] =
                    new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(170, pt.R, pt.G, pt.B));
                Application.Current.Resources["PlayingTrackBorderBrush"] =
                    new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(255, pt.R, pt.G, pt.B));
                Application.Current.Resources["PlayingTrackBgTransparentBrush"] =
                    new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(68, pt.R, pt.G, pt.B));
            }

            Application.Current.Resources["InsightCardBg"] = new System.Windows.Media.SolidColorBrush(theme.ThumbnailBottomBg);

            Application.Current.Resources["NavButtonHighlightBrush"] =
                new System.Windows.Media.SolidColorBrush(StyleHelper.NavButtonBgColor);

            Application.Current.Resources["LsbBgBrush"] = StyleHelper.LsbBgColor;

            VisualStudio2013Palette.Palette.FontSize = StyleHelper.DefaultFontSize;
            VisualStudio2013Palette.Palette.DisabledOpacity = 0.8;
            TouchManager.IsTouchEnabled = true;

            // The pending-job timer is created and subscribed here but not started in this file.
            _pendingJobTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(500) };
            _pendingJobTimer.Tick += OnPendingJobTimerTick;
            // System.Timers.Timer raises Elapsed on a thread-pool thread. Stopping inside the
            // handler makes each Start produce a single ForceStopPlaybackSubtrack call about 50 ms
            // later.
            _deferedStopTimer = new Timer(50);
            _deferedStopTimer.Elapsed += (_, _) =>
            {
                _deferedStopTimer.Stop();
                ForceStopPlaybackSubtrack();
            };
            // The header is the application name plus an edition suffix, for example "<name> -
            // Free version" when IsPremiumVersion is false.
            Header = HeliumSharedConstants.Application.Name;
            MainNavBar.HideShowNavButtons();
            if (!GeneralAppHelpers.IsPremiumVersion)
            {
                Header += $" - Free version";
            }
            else
            {
                Header += $" - Premium version";
            }

            if (!GeneralAppHelpers.IsPremiumVersion)
            {
                MainNavBar.SetPremiumState();
            }

            MainNavBar.AdjustNavigationBarIconSize();
            MainRsbControl.BindAndSetupEvents();
            MainViewHelpers.RestoreMainWindowSize(this);
            // A failure in SetNowPlayingState is swallowed so that it does not reach the outer
            // catch, which would shut the application down.
            try
            {
                SetNowPlayingState();
            }
            catch
            {
                // ignored
            }

            ViewModel.SyncButtonsAction();
            ViewModel.ShowAdvancedFilters = HeliumGlobal.Instance.ShowAdvancedFilters;
            ViewModel.ShowContentFilter = HeliumGlobal.Instance.ShowContentFilter;

            PositionSlider.IsEnabled = false;
            PositionSlider.Value = 0;
            // Passing true as the last argument subscribes even to events already marked handled,
            // so the press still fires when the slider consumes it. The value at press time is
            // sent straight to the player, and _dragStarted is set.
            PositionSlider.AddHandler(PreviewMouseDownEvent, new RoutedEventHandler((_, _) =>
            {
                var position = PositionSlider.Value;
                _dragStarted = true;
                _player.Position = position;
            }), true);
            RegisterWindow(this);

            // The background job queue reports each tagged file by publishing an event. Failures
            // while updating the last-modified date are only logged as warnings, so they never
            // propagate back into the queue.
            PendingJobQueue.FileBackgroundTaggedAction += filename =>
            {
                EventAggregator.Publish(new FileBackgroundTaggedEvent { Filename = filename });
            };
            PendingJobQueue.UpdateLastModifiedAction += (filename) =>
            {
                try
                {

                    TrackViewBusiness.UpdateLastModifiedForFilename(filename);
                }
                catch (Exception ex)
                {
                    _log.Warning("UNABLE TO UPDATE MODIFIED DATE: " + filename + " " + ex.Message);
                }
            };
            // The view model reads ActiveView through this delegate at call time rather than
            // holding a copy.
            ViewModel.GetActiveViewFunc += () => ActiveView;

            MainViewHelpers.BindShortCuts(this, ViewModel);
            ViewModel.SyncButtonsAction();
            // Uses the content grid's width if it has been laid out, otherwise the main window's
            // width, otherwise 0. For example, an unmeasured grid (0) inside a 1280-wide window
            // gives 1280.
            NewWaveFormUserControl.FallbackWidth = ContentGrid.ActualWidth > 0
                ? ContentGrid.ActualWidth
                : Application.Current.MainWindow?.ActualWidth ?? 0;
        }
        catch (Exception ex)
        {
            // Any exception inside the try block ends here. It shows a message, logs the exception
            // and shuts the application down.
            MessageBox.Show("Helium failed to show the main window. Please contact support for assistance.");
            _log.Error("Failed to open main window.", ex);
            Application.Current.Shutdown();
        }
    }

    /// <summary>
    /// Only an argument that is an existing file path is acted on. It replaces the queued-file list
    /// with that single entry. Anything else is only logged.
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

    /// <summary>
    /// The window-procedure hook added in GetWindowAndInitBass calls this method. GetMessage yields
    /// null for messages it does not decode, and those are left unhandled. The return value is
    /// IntPtr.Zero in every case.
    /// </summary>
    private IntPtr HandleMessages(IntPtr handle, int message, IntPtr wParameter, IntPtr lParameter, ref bool handled)
    {
        var messageValue = SingleInstanceApp.UnsafeNative.GetMessage(message, lParameter);
        if (messageValue != null)
        {
            // With no main window the decoded string is dropped and handled stays false.
            if (Application.Current.MainWindow == null)
            {
                return IntPtr.Zero;
            }

            if (Application.Current.MainWindow.WindowState == WindowState.Minimized)
                Application.Current.MainWindow.WindowState = WindowState.Normal;

            // The window is first restored from minimized, then brought to the foreground, before
            // the argument is processed.
            SingleInstanceApp.UnsafeNative.SetForegroundWindow(new WindowInteropHelper(Application.Current.MainWindow).Handle);
            HandleParameter(messageValue);
            handled = true;
        }
        return IntPtr.Zero;
    }

    private void UpdateWebServerStrings()
    {
        // All three strings embed the current WebservicePort, and WebServerStarted reflects
        // RemoteApi.IsConnected at the moment of the call.
        ViewModel.StartWebServiceString =
            $"{TranslationHelper.GetString("RestartWebService")} on port {HeliumGlobal.Instance.WebservicePort}";
        ViewModel.OpenPortString =
            $"{TranslationHelper.GetString("OpenPortShort")} {HeliumGlobal.Instance.WebservicePort} {TranslationHelper.GetString("InFirewall")}";
        ViewModel.WebServerStartedString =
            $"Web server running on port {HeliumGlobal.Instance.WebservicePort}";
        ViewModel.WebServerStarted = RemoteApi.IsConnected;
    }

    /// <summary>
    /// The order of steps matters. Login runs first, and when it requests shutdown nothing else
    /// runs. IsLoading is cleared only after the player is initialized and before the last view is
    /// restored.
    /// </summary>
    private async void Window_Loaded(object? sender, RoutedEventArgs e)
    {
        if (await LoginIfNeeded())
        {
            return;
        }

        SetLeftSidebar();
        GetWindowAndInitBass(sender!);
        GlobalState.IsLoading = false;

        PerformRestoreLastView();

        // The 50 ms delay lets the dispatcher process pending work before the splash screen is
        // hidden.
        await Task.Delay(50);
        SplashScreenHelper.Hide();

        ShowStartupGuideIfNeeded();
        HandleQueuedFiles();
        PerformHelium17Migration();
        ViewModel.StartMonIfNeeded();
    }

    private void SetLeftSidebar()
    {
        ToggleNavigationPaneWidth();
        ToggleViewsPane();
    }

    /// <summary>
    /// The player is initialized only when Application.Current.MainWindow exists. Otherwise
    /// _windowHandle keeps its previous value and no message hook is added.
    /// </summary>
    private void GetWindowAndInitBass(object? sender)
    {
        if (sender is RadWindow radWindow)
        {
            _window = Window.GetWindow(radWindow);
        }
        if (Application.Current.MainWindow != null)
        {
            _windowHandle = new WindowInteropHelper(Application.Current.MainWindow).Handle;
            HwndSource.FromHwnd(WindowHandle)?.AddHook(HandleMessages);
            _player.InitBass(_windowHandle);
        }
    }

    /// <summary>
    /// CheckLogin runs through the dispatcher, and the awaited operation finishes before the flag
    /// is read. The flag is set inside the callback only for a StartupException whose reason is
    /// CancelLogin, after shutdown has been requested. A StartupException with any other reason is
    /// caught and ignored.
    /// </summary>
    private async Task<bool> LoginIfNeeded()
    {
        bool shutdownRequested = false;

        await GeneralAppHelpers.CurrentDispatcher.BeginInvoke(new Action(() =>
        {
            try
            {
                MainViewHelpers.CheckLogin(ViewModel);
            }
            catch (StartupException ex)
            {
                if (ex.Reason == StartupExceptionReason.CancelLogin)
                {
                    SplashScreenHelper.Hide();

                    _log.Info("User chose not to login. Performing controlled shutdown.");

                    Application.Current.Shutdown();

                    shutdownRequested = true;
                }
            }
        }));

        return shutdownRequested;
    }

    /// <summary>
    /// The settings are saved only on the first open that finds the hint flag still set, so later
    /// openings do not write them again.
    /// </summary>
    private void MainMenuDropDown_OnDropDownOpened(object sender, RoutedEventArgs e)
    {
        if (_mainMenuHintBadge != null)
        {
            _mainMenuHintBadge.Visibility = Visibility.Collapsed;
        }

        if (HeliumGlobal.Instance.ShowMainMenuHint)
        {
            HeliumGlobal.Instance.ShowMainMenuHint = false;
            HeliumGlobal.SaveSettings();
        }
    }

    /// <summary>
    /// The one-shot timer stops on its first tick, so the guide check runs once, about 500 ms after
    /// loading. The guide window decides whether anything is actually shown.
    /// </summary>
    private void ShowStartupGuideIfNeeded()
    {
        var startupGuideTimer = new DispatcherTimer
        {
            Interval = TimeSpan.FromMilliseconds(500)
        };
        startupGuideTimer.Tick += (_, _) =>
        {
            startupGuideTimer.Stop();
            StartupGuideWindow.ShowStartupGuideIfNeeded(ViewModel);
        };
        startupGuideTimer.Start();
    }

    private void PerformHelium17Migration()
    {
        // Migration is offered only when no earlier upgrade is recorded and the older installation
        // is present.
        if (!Helium17ImportHelper.VersionHasBeenUpgradedFrom17 && Helium17ImportHelper.Helium17Exists)
        {
            // show confirmation dialog after a short delay
            var upgradedTimer = new DispatcherTimer
            {
                Interval = TimeSpan.FromMilliseconds(500)
            };

            upgradedTimer.Tick += (_, _) =>
            {
                upgradedTimer.Stop();
                // The upgrade file is written before the prompt, so it is written whether the user
                // confirms or declines.
                Helium17ImportHelper.WriteVersion16UpgradeFile();
                if (MigrateOldVersionWindow.ConfirmMigrateFromOldVersion())
                {
                    ViewModel.MigrateFromHelium17Command.Execute(null);
                }
            };

            upgradedTimer.Start();
        }
    }

    /// <summary>
    /// Each tick stops the timer, clears the pending-size flag and redraws the whole waveform once.
    /// Nothing in this file starts the timer.
    /// </summary>
    private void SetupResizeTimer()
    {
        _resizeTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(250) };
        _resizeTimer.Tick += (_, _) =>
        {
            _resizeTimer.Stop();
            NewWaveFormUserControl.SetHasPendingSizeChange(false);
            NewWaveFormUserControl.RedrawFullWaveform();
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
            // If restoring the last view throws, the albums view is shown without a filter and the
            // failure is logged as a warning rather than rethrown.
            ShowAlbumsView(new NavFilterArguments
            {
                FilterTypes = Helium.Abstractions.Types.NavFilterTypes.NoFilter
            }, true);
            _log.Warning("Error restoring last view");
        }
    }


}
