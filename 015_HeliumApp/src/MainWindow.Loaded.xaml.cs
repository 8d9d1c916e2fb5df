/*
 * Runs the main window's whole startup sequence once the window has loaded: audio and folder
 * setup, database fixes, user loading and login, custom metadata, collections, caches, the play
 * queue, event wiring, the toolbar and optional background services. Only then does it reveal the
 * content grid and mark the view model as loaded. Before each stage it advances a phase counter,
 * so the single catch block can log where startup stopped, show a message box and shut the
 * application down. The order of the steps matters: login comes before user-dependent data, the
 * play queue is restored before the last view, and premium status is set before the toolbar and
 * menu items are built.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using Helium.App.Converters;
using Helium.App.Helpers;
using Helium.App.Helpers.View;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Interfaces;
using Helium.App.Infrastructure.Startup;
using Helium.App.Models;
using Helium.App.UserControls;
using Helium.App.ViewModels;
using Helium.Audio;
using Helium.Audio.Analysis;
using Helium.Business;
using Helium.Core.Utils;
using Helium.Dal;
using Helium.FilenameToTag;
using ZalreLia;
using NeonScripting;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Phonix;
using Telerik.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Data;
using Color = System.Windows.Media.Color;
using ComboBox = System.Windows.Controls.ComboBox;
using ContextMenu = System.Windows.Controls.ContextMenu;
using DataFormats = System.Windows.DataFormats;
using DataObject = System.Windows.DataObject;
using DragDrop = System.Windows.DragDrop;
using DragDropEffects = System.Windows.DragDropEffects;
using DragEventArgs = System.Windows.DragEventArgs;
using Image = System.Windows.Controls.Image;
using KeyEventArgs = System.Windows.Input.KeyEventArgs;
using Line = System.Windows.Shapes.Line;
using ListBox = System.Windows.Controls.ListBox;
using ListView = System.Windows.Controls.ListView;
using MenuItem = System.Windows.Controls.MenuItem;
using MessageBox = System.Windows.MessageBox;
using MouseEventArgs = System.Windows.Input.MouseEventArgs;
using Point = System.Windows.Point;
using Size = System.Windows.Size;
using TabControl = System.Windows.Controls.TabControl;
using TextBox = System.Windows.Controls.TextBox;
using ToolBar = System.Windows.Controls.ToolBar;
using ToolTip = System.Windows.Controls.ToolTip;
using Window = System.Windows.Window;
using Helium.ErrorReporting;

namespace Helium.App
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : RadWindow, IMainWindow
    {
        /// <summary>
        /// The handler is async void because it handles an event, so the try/catch below is the
        /// only place its exceptions are handled, including those thrown after an await.
        /// </summary>
        private async void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Without a view model nothing is initialized, and the method returns before it logs
            // anything.
            if (ViewModel == null)
            {
                return;
            }

            _log.Info("Window_Loaded");
            // Holds the last stage that was started. For example, a failure inside
            // PopulateUserManagerAsync is logged as "Phase:5".
            var initPhase = 0;
            try
            {
                // One business instance is created here and reused for the Postgre fix, user
                // loading, custom release types and field names, and album repair.
                var generalBusiness = GeneralBusiness.GeneralBusinessFactory(ConnectionProps, _log, FromGenerator);
                _log.Debug("ElapsedLoaded: " + GlobalTimer.Instance.ElapsedMilliseconds);
                ClearPlayerUi();
                OnWaveFormVisibility(HeliumGlobal.Instance.ShowWaveForm);
                ViewModel.IsPlaying = false;

                initPhase = 1;
                GetWindowAndInitBass(sender);

                initPhase = 2;
                GeneralToolHelpers.AssignFolders();

                initPhase = 3;
                MainViewHelpers.CheckDiskSpace();


                initPhase = 4;
                generalBusiness.FixPostgreIterator();

                initPhase = 5;
                // Users are loaded into UserManager before the login step at phase 6 runs.
                await generalBusiness.PopulateUserManagerAsync(UserManager).ConfigureAwait(true);

                initPhase = 6;
                var shutdownRequested = await this.LoginIfNeeded().ConfigureAwait(true);
                // A cancelled login has asked the application to shut down. None of the later
                // steps run, so the content grid stays hidden and AppLoaded stays false.
                if (shutdownRequested)
                {
                    return;
                }

                initPhase = 7;
                generalBusiness.LoadCustomReleaseTypes();
                generalBusiness.LoadCustomFieldNames();
                ServiceLocator.Instance.Resolve<Helium.Abstractions.Interfaces.IUserVariables>().SetVariables(HeliumGlobal.Instance.UserVariables);
                ColumnNames.UpdateCustomNames();
                StyleHelper.GenerateBrushes();


                initPhase = 8;
                ViewModel.ToolbarDock = HeliumGlobal.Instance.ToolbarDock;
                // ToolbarDock is assigned before this subscription, so OnViewModelPropertyChanged
                // does not see that change. The ActiveUserVisualName assignment that follows comes
                // after the subscription, so it does.
                ViewModel.PropertyChanged += OnViewModelPropertyChanged;
                ViewModel.ActiveUserVisualName = HeliumGlobal.Instance.ActiveUserVisualName;
                await AlbumViewBusiness.PopulateAlbumCollectionsAsync().ConfigureAwait(true);
                await TrackViewBusiness.PopulateVolumeCollectionsAsync().ConfigureAwait(true);


                initPhase = 9;
                HeliumGlobal.Instance.SetAutoCalculateBpmOnPlay(CommonSettings.CalcBpmOnPlay);
                HeliumGlobal.Instance.SetCalculateTemperatureOnPlay(CommonSettings.CalcTemperatureOnPlay);
                HeliumGlobal.Instance.SetCalculateKeyOnPlay(CommonSettings.CalcKeyOnPlay);
                HeliumGlobal.Instance.SetAutoAudioAnalysis(CommonSettings.AutoAudioAnalysis);
                await MainViewHelpers.RepairAbums(generalBusiness).ConfigureAwait(true);


                initPhase = 10;
                double fontScale;
                try
                {
                    var source = PresentationSource.FromVisual(this);
                    // M11 of TransformToDevice is the horizontal DPI scale, so a 144 DPI display
                    // gives 1.5. A null source or composition target falls back to 1.
                    fontScale = source?.CompositionTarget?.TransformToDevice.M11 ?? 1d;
                    HeliumGlobal.Instance.FontScaleFactor = fontScale;
                }
                catch (Exception e1)
                {
                    _log.Warning("Error setting font scale factor: " + e1.Message);
                    // A failure here is only logged as a warning, and startup goes on at scale 1.
                    HeliumGlobal.Instance.FontScaleFactor = 1d; // fallback
                }


                initPhase = 11;
                UpdateWebServerStrings();
                initPhase = 12;

                SetLeftSidebar();

                initPhase = 13;
                // Ensure we have a default play queue before populating data views.
                await MainWindowUtils.EnsureDefaultPlayQueueAsync().ConfigureAwait(true);

                initPhase = 14;
                // The extended logging indicator is shown only when that setting is on.
                ExtendedLoggingImage.Visibility = HeliumGlobal.Instance.ExtendedLogging
                                                      ? Visibility.Visible
                                                      : Visibility.Collapsed;

                ViewModel.ShowWaveFormMenuItem = HeliumGlobal.Instance.ShowWaveForm;

                initPhase = 15;

                SplashScreenHelper.ShowText(TranslationHelper.GetString("CachingTracks"));
                
                // The splash text is updated first, so it shows the caching message while the
                // database optimization and the cache preload below are awaited.
                await MainViewHelpers.OptimizeDatabaseOnStartup().ConfigureAwait(true);

                initPhase = 16;
                // perform cache which is used when reading playlist data.
                var perf = new Stopwatch();
                // A single stopwatch is reused, and Restart runs after each measured step, so each
                // debug line reports only the step just before it.
                perf.Start();
                await MainViewHelpers.PreloadCacheData().ConfigureAwait(true);
                initPhase = 17;
                _log.Debug("Cache tracks took: " + perf.ElapsedMilliseconds);
                perf.Restart();
                // This call has no ConfigureAwait, but the default still resumes on the UI
                // context. The startup mappings are marked complete only after the mapping has
                // finished.
                await TrackViewBusiness.MapArtistsToTracksAsync(null);
                TrackViewBusiness.MarkStartupMappingsComplete();
                initPhase = 18;
                _log.Debug("MapTracks: " + perf.ElapsedMilliseconds);
                perf.Restart();

                // The analysis orchestrator is started without being awaited, so startup does not
                // wait for it, and its failures do not reach the catch block below.
                if (HeliumGlobal.Instance.AutoAudioAnalysis) 
                    _ = StartAudioAnalysisOrchestratorAsync();
                
                SplashScreenHelper.ShowText(TranslationHelper.GetString("ReadingPlayQueue"));

                // The play queue is read before events are subscribed and before the last view is
                // restored, which depends on it.
                await ViewModel.InitPlayQueueAsync().ConfigureAwait(true);
                
                initPhase = 19;

                SubscribeToEvents();

                // Do this AFTER the playlist has been restored.
                initPhase = 20;
                PerformRestoreLastView();

                initPhase = 21;
                // The stored active play queue index is applied only after the queues exist.
                PlayQueueBusiness.SetActivePlayQueueIndex(HeliumGlobal.Instance.ActivePlayQueueIndex);
               
                initPhase = 22;
                perf.Restart();
                SetupBassEvents();
                initPhase = 23;
                _log.Debug("SetupBassEvents: " + perf.ElapsedMilliseconds);
                perf.Restart();


                SetupResizeTimer();
                UpdateStatusBar("");
                initPhase = 24;

                // The splash closes before the dirty-item and update checks, which run while the
                // content grid is still collapsed.
                SplashScreenHelper.Hide();
                await MainViewHelpers.CheckDirtyItemsAsync().ConfigureAwait(true);
                initPhase = 25;
                // Global hotkeys are registered only when the user setting enables them.
                if (HeliumGlobal.Instance.UseGlobalHotkeys)
                {
                    MainViewHelpers.RegisterHotkeys(ViewModel);
                }


                initPhase = 26;
                ServiceLocator.Instance.ExternalApplicationsService.Load();

                initPhase = 27;
                perf.Restart();
                MainPlayer.InitiateMainPlayer();

                perf.Restart();

                initPhase = 28;
                _log.Debug("PluginMenues: " + perf.ElapsedMilliseconds);
                perf.Restart();

                initPhase = 29;
                await MainViewHelpers.CheckForUpdates(false).ConfigureAwait(true);

                initPhase = 30;
                ViewModel.ClearPlayQueueAction = ClearPlayQueue;
                MainNavBar.UpdateNavigationBarLayout();
                ViewModel.IsVisPluginActive = false;
                ViewModel.IsBusy = false;

                // The content grid becomes visible only here. Any exception before this point
                // leaves it hidden and leads to shutdown.
                ContentGrid.Visibility = Visibility.Visible;
                HandlePlayQueueEmbedding(false);

                initPhase = 31;

                initPhase = 32;
                _log.Debug("HandlePlayQueueEmbedding: " + perf.ElapsedMilliseconds);
                perf.Restart();

                // Determine premium status
                ViewModel.IsPremium = GeneralAppHelpers.IsPremiumVersion;

                // The toolbar is built after IsPremium is set, so it can use that status, and the
                // dock position saved earlier is then applied to it.
                MainToolbar.BuildToolbar(ViewModel, ButtonStyle);
                ApplyToolbarDock(ViewModel.ToolbarDock);
              

                // These menu items and separators may not exist, so each one is checked for null.
                // When present, they are shown only for premium users.
                if (_remoteMenuItem != null)
                    _remoteMenuItem.Visibility = ViewModel.IsPremium ? Visibility.Visible : Visibility.Collapsed;

                if (_backupSeparator != null)
                    _backupSeparator.Visibility = ViewModel.IsPremium ? Visibility.Visible : Visibility.Collapsed;

                if (_remoteSeparator != null)
                    _remoteSeparator.Visibility = ViewModel.IsPremium ? Visibility.Visible : Visibility.Collapsed;

                // The view model can call back into the window through this subscription to
                // refresh the player image.
                ViewModel.ForceUpdatePlayerImageAction += ForceUpdatePlayerImageAction;
                initPhase = 32;

                await MainPlayer.SetupDefaultPlaylist().ConfigureAwait(true);


                initPhase = 33;
                var startupTime = GlobalTimer.Instance.ElapsedMilliseconds;
                _log.Debug("StartupTime: " + startupTime);

                BringToFront();
                PerformHelium17Migration();


                initPhase = 34;

                ShowStartupGuideIfNeeded();

                // Start the pending job timer once the UI and DB are ready.
                if (!_pendingJobTimer.IsEnabled)
                    _pendingJobTimer.Start();

                MainRsbControl.InitControlOnWindowLoad();

                HandleQueuedFiles();

                initPhase = 35;

                // The MCP server is started without being awaited, and only when it is enabled and
                // the version is premium.
                if (HeliumGlobal.Instance.McpServerEnabled && ViewModel.IsPremium)
                    _ = McpServerHost.StartAsync();

                // The application stopwatch is stopped after this log line, so later reads of it
                // return the same total startup time.
                _log.Info($"Total app start took: {((App)Application.Current).MainStopWatch.ElapsedMilliseconds}ms");
                ((App)Application.Current).MainStopWatch.Stop();
                if (_searchControl != null)
                    _searchControl.Visibility =Visibility.Visible;

                // AppLoaded becomes true only after every earlier stage has succeeded. The pane
                // buttons and the avatar control are set up after this.
                ViewModel.AppLoaded = true;

                if (_lsbPaneButton != null)
                    _lsbPaneButton.Visibility = Visibility.Visible;
                if (_rsbPaneButton != null)
                    _rsbPaneButton.Visibility = Visibility.Visible;

                // An exception here still reaches the catch block and shuts the application down,
                // even though AppLoaded is already true.
                _avatarUserControl.Init(ViewModel);

               
            }


            catch (Exception exc)
            {
                // The inner exception's message is added only when there is one, and an empty
                // string is used otherwise.
                var message = exc.InnerException == null ? string.Empty : exc.InnerException.Message;
                MessageBox.Show("Helium failed to show the main window. Please contact support for assistance.\n\nInternal message:\n " + exc.Message + "\n" + message);
                _log.Error("Failed to show main window. Phase:" + initPhase.ToString() + ".\nM:" + exc.Message, exc);
                // MessageBox.Show blocks until the user closes it, so shutdown happens only after
                // the user has seen the error.
                Application.Current.Shutdown();
            }
        }
    }
}
