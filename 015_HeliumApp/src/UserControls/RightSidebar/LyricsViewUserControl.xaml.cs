/*
 * Shows lyrics in one of two views: LyricsMarkdown shows plain text bound to the view model's
 * Lyrics, and SyncedLyricsUserControl shows timecoded lyrics and is driven by playback time.
 * Content comes through event aggregator subscriptions made once in the constructor, or through
 * direct calls such as ReplayCurrent and SetData. Timecoded text or a file name goes to the synced
 * control, and plain text goes to Lyrics. Each path then sets the two views' visibility so that at
 * most one of them shows, or neither when there is nothing to show. Position updates reach the
 * synced control through Update.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.ViewModels;
using Brush = System.Windows.Media.Brush;
using Brushes = System.Windows.Media.Brushes;
using UserControl = System.Windows.Controls.UserControl;

namespace Helium.App.UserControls.RightSidebar
{
    /// <summary>
    /// Plain view model for the unsynced text; every assignment raises a change notification, even
    /// when the value is the same.
    /// </summary>
    public class LyricsViewUserControlViewModel : Telerik.Windows.Controls.ViewModelBase
    {
        private string _lyrics;
        public string Lyrics
        {
            get
            {
                return _lyrics;
            }
            set
            {
                _lyrics = value;
                OnPropertyChanged("Lyrics");
            }
        }
    }
    
    /// <summary>
    /// Interaction logic for LyricsViewUserControl.xaml
    /// </summary>
    public partial class LyricsViewUserControl : UserControl
    {
        /// <summary>
        /// Guard so this instance subscribes to the aggregator only once, even if BindEvents were
        /// called again.
        /// </summary>
        private bool EventsInitiated { get; set; }
        private readonly LyricsViewUserControlViewModel _viewModel = new LyricsViewUserControlViewModel();

        public LyricsViewUserControl()
        {
            InitializeComponent();
            BindEvents();
            DataContext = _viewModel;
        }

        public void SetTransparentBackground()
        {
            // Clears only the synced view's background; SetFullyTransparentBackground also clears
            // the plain text view.
            SyncedLyricsUserControl.Background = new SolidColorBrush(Colors.Transparent);
        }

        public void SetFullyTransparentBackground()
        {
            LyricsMarkdown.Background = new SolidColorBrush(Colors.Transparent);
            SyncedLyricsUserControl.Background = new SolidColorBrush(Colors.Transparent);
        }

        public void SetActiveLyricColor(Brush activeBrush)
        {
            SyncedLyricsUserControl.SetActiveLyricColor(activeBrush);
        }

        /// <summary>
        /// Rebuilds the display from the shared ICurrentLyricsViewModel resolved through the
        /// service locator. Null or empty lyrics go to SetData, which hides both views. Synced
        /// lyrics are parsed into the synced control, and all other text takes the plain path.
        /// </summary>
        public void ReplayCurrent()
        {
            var currentLyricsViewModel = ServiceLocator.Instance.Resolve<ICurrentLyricsViewModel>();

            var lyrics = currentLyricsViewModel.Lyrics;

            if (string.IsNullOrEmpty(lyrics))
            {
                SetData(string.Empty);
                return;
            }

            if (currentLyricsViewModel.HasSyncedLyrics)
            {
                GeneralAppHelpers.InvokeOnUiThread(() =>
                                                   {
                                                       SyncedLyricsUserControl.InitFromString(lyrics);
                                                       LyricsMarkdown.Visibility = Visibility.Hidden;
                                                       SyncedLyricsUserControl.Visibility = Visibility.Visible;
                                                   });
            }
            else
            {
                SetData(lyrics);
            }
        }

        public void RemoveOpacityMask()
        {
            SyncedLyricsUserControl.RemoveOpacityMask();
        }

        /// <summary>
        /// All work is dispatched to the UI thread, so callers on other threads may use it.
        /// </summary>
        public void SetData(string data)
        {
            GeneralAppHelpers.InvokeOnUiThread(() =>
            {
                if (string.IsNullOrEmpty(data))
                {
                    _viewModel.Lyrics = string.Empty;
                    LyricsMarkdown.Visibility = Visibility.Hidden;
                    SyncedLyricsUserControl.Visibility = Visibility.Hidden;
                }
                else
                {
                    // Break tags become line breaks, matched without regard to case. For example,
                    // "a<BR/>b" becomes "a", a newline and then "b". Other markup is left as it
                    // is.
                    _viewModel.Lyrics = data.Replace("<br/>", Environment.NewLine, StringComparison.CurrentCultureIgnoreCase);
                    LyricsMarkdown.Visibility = Visibility.Visible;
                    SyncedLyricsUserControl.Visibility = Visibility.Hidden;
                }
            });
        }

        /// <summary>
        /// Forwards the playback time without dispatching to the UI thread.
        /// </summary>
        public void Update(double time)
        {
            SyncedLyricsUserControl.Update(time);
        }

        private void OnUpdateTimecodedLyricsEvent(Infrastructure.Events.UpdateTimecodedLyricsEvent data)
        {
            GeneralAppHelpers.InvokeOnUiThread(() =>
            {
                SyncedLyricsUserControl.InitFromString(data.Lyrics);
                LyricsMarkdown.Visibility = Visibility.Hidden;
                SyncedLyricsUserControl.Visibility = Visibility.Visible;
            });
        }

        private void OnUpdateTimecodedLyricsFromLrcFileEvent(Infrastructure.Events.UpdateTimecodedLyricsFromLrcFileEvent data)
        {
            GeneralAppHelpers.InvokeOnUiThread(() =>
            {
                SyncedLyricsUserControl.InitFromFilename(data.Filename);
                LyricsMarkdown.Visibility = Visibility.Hidden;
                SyncedLyricsUserControl.Visibility = Visibility.Visible;
            });
        }

        /// <summary>
        /// IsTimecoded picks the view. The plain branch calls SetData and then sets visibility
        /// itself, showing the text view and hiding the synced one.
        /// </summary>
        private void OnLyricsDownloadedEvent(Infrastructure.Events.LyricsDownloadedEvent data)
        {
            GeneralAppHelpers.InvokeOnUiThread(() =>
                                               {
                                                   if (data.IsTimecoded)
                                                   {
                                                       SyncedLyricsUserControl.InitFromString(data.Lyrics);
                                                       LyricsMarkdown.Visibility = Visibility.Hidden;
                                                       SyncedLyricsUserControl.Visibility = Visibility.Visible;
                                                   }
                                                   else
                                                   {
                                                       SetData(data.Lyrics);
                                                       LyricsMarkdown.Visibility = Visibility.Visible;
                                                       SyncedLyricsUserControl.Visibility = Visibility.Hidden;
                                                   }
                                               });
        }

        private void OnUpdateSyncedLyricsEvent(Infrastructure.Events.UpdateSyncedLyricsEvent data)
        {
            // The event's Position is handed straight to the synced control as the current time.
            Update(data.Position);
        }

        /// <summary>
        /// Hides both views but leaves Lyrics and the synced control's content in place. It touches
        /// the controls directly on whichever thread the aggregator calls it on.
        /// </summary>
        private void OnClearLyricsEvent(Infrastructure.Events.ClearLyricsEvent data)
        {
            LyricsMarkdown.Visibility = Visibility.Hidden;
            SyncedLyricsUserControl.Visibility = Visibility.Hidden;
        }

        private void OnUnsyncedLyricsUpdateEvent(Infrastructure.Events.UnsyncedLyricsUpdateEvent data)
        {
            // Visibility is also set here, directly and outside the UI-thread dispatch that
            // SetData uses.
            SetData(data.Lyrics);
            LyricsMarkdown.Visibility = Visibility.Visible;
            SyncedLyricsUserControl.Visibility = Visibility.Hidden;
        }

        private void UserControl_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Subscribes six handlers to the shared EventAggregator, each one tied to a lyrics event
        /// type.
        /// </summary>
        private void BindEvents()
        {
            if (EventsInitiated) return;

            EventsInitiated = true;

            var eventAggregator = Infrastructure.Bootstrapper.ServiceLocator.Instance.EventAggregator;

            eventAggregator.Subscribe<Infrastructure.Events.UpdateTimecodedLyricsEvent>(OnUpdateTimecodedLyricsEvent);
            eventAggregator.Subscribe<Infrastructure.Events.UpdateTimecodedLyricsFromLrcFileEvent>(OnUpdateTimecodedLyricsFromLrcFileEvent);
            eventAggregator.Subscribe<Infrastructure.Events.LyricsDownloadedEvent>(OnLyricsDownloadedEvent);
            eventAggregator.Subscribe<Infrastructure.Events.UpdateSyncedLyricsEvent>(OnUpdateSyncedLyricsEvent);
            eventAggregator.Subscribe<Infrastructure.Events.ClearLyricsEvent>(OnClearLyricsEvent);
            eventAggregator.Subscribe<Infrastructure.Events.UnsyncedLyricsUpdateEvent>(OnUnsyncedLyricsUpdateEvent);
        }
    }
}
