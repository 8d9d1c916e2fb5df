/*
 * Drives the global search box: typing three or more characters restarts a 650 ms debounce timer.
 * When the timer fires, the album, artist and track caches are queried with the box text, and the
 * hits are grouped under count headers in a CompositeCollection that is set on the view model and
 * shown in a results popup. Each query has its own try/catch, so a failing source is logged and
 * the others still appear. Enter, or a call to InvokeSearch, skips the popup and publishes an
 * event for the full search results view. Double-clicking a result opens album or artist details
 * or plays a track, and the right-click menu is built from the field list that the track query
 * reads.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Threading;
using Helium.Abstractions.Interfaces;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Events;
using Helium.App.Models.Types;
using Helium.App.Types;
using Helium.App.ViewModels;
using Helium.Business;
using Helium.Business.Interfaces;
using Helium.Dal.Core.Types;
using Telerik.Windows.Controls;

namespace Helium.App.UserControls
{
    public partial class MainSearchUserControl
    {
        /// <summary>
        /// Parent menu item for the track field entries; a new one is created on each
        /// BuildSearchMenu call and handed to MainViewHelpers.
        /// </summary>
        private RadMenuItem _groupFieldMenuItem;
        /// <summary>
        /// Set while a delayed reopen is pending, so that repeated focus and mouse-down events
        /// during the 650 ms wait don't start more timers.
        /// </summary>
        private bool _isReopeningGlobalSearch;
        /// <summary>
        /// Debounce timer: each qualifying keystroke stops and restarts it, so the cache queries
        /// run only after typing has paused for 650 ms.
        /// </summary>
        private readonly DispatcherTimer _simpleSearchTimer;
        /// <summary>
        /// Fields the track query searches; null until BuildSearchMenu runs from Init or from an
        /// empty context menu opening.
        /// </summary>
        private List<SimpleSearchField> _simpleSearchFields;

        /// <summary>
        /// Each property resolves its service from the ServiceLocator on every read; none is stored
        /// in a field.
        /// </summary>
        private static IAlbumViewBusiness AlbumViewBusiness => ServiceLocator.Instance.AlbumViewBusiness;
        private static IArtistViewBusiness ArtistViewBusiness => ServiceLocator.Instance.ArtistViewBusiness;
        private static ITrackViewBusiness TrackViewBusiness => ServiceLocator.Instance.TrackViewBusiness;
        private static IPlayQueueBusiness PlayQueueBusiness => ServiceLocator.Instance.PlayQueueBusiness;
        private static Classes.BassHelpers.IBassPlayer Player => ServiceLocator.Instance.BassPlayer;
        private static Classes.IEventAggregator EventAggregator => ServiceLocator.Instance.EventAggregator;
        private static Abstractions.Interfaces.IImLog Log => ServiceLocator.Instance.Log;

        public List<SimpleSearchField> ActiveSearchFields => _simpleSearchFields;
        public MainVm ViewModel { get; set; }

        public MainSearchUserControl()
        {
            InitializeComponent();
            _simpleSearchTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(650) };
            _simpleSearchTimer.Tick += OnSimpleSearchTimerTick;
        }

        /// <summary>
        /// Must run before the first search: it stores the view model that receives the results and
        /// loads the active fields the track query needs.
        /// </summary>
        public void Init(MainVm viewModel)
        {
            ViewModel = viewModel;
            BuildSearchMenu();
        }

        private void GlobalSearchTextBox_OnPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            ReopenPopup();
        }

        private void TextBoxBase_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            // Three characters is the threshold; below it the pending search is cancelled and any
            // open popup is closed, so earlier results don't stay over a shorter entry.
            if (GlobalSearchTextBox.Text.Length >= 3)
            {
                // Stop then Start resets the interval; keys typed 300 ms apart keep pushing the
                // tick back until a 650 ms pause.
                _simpleSearchTimer.Stop();
                _simpleSearchTimer.Start();
            }
            else
            {
                _simpleSearchTimer.Stop();
                if (ResultsPopup.IsOpen)
                {
                    ResultsPopup.IsOpen = false;
                }
            }
        }

        private void GlobalSearchTextBox_OnKeyUp(object sender, KeyEventArgs e)
        {
            // Enter runs the full search immediately and bypasses the debounce popup.
            if (GlobalSearchTextBox.Text != string.Empty && e.Key == Key.Enter)
            {
                InvokeSearch(GlobalSearchTextBox.Text);
            }
        }

        private void GlobalSearchTextBox_OnGotFocus(object sender, RoutedEventArgs e)
        {
            ReopenPopup();
        }

        private void RadWatermarkTextBox_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The menu attached to SearchImage opens at the click point. MousePosition is set by
            // reflection and skipped if the property isn't found. The work is posted to the
            // dispatcher, so it runs after the current mouse event.
            var contextmenu = RadContextMenu.GetContextMenu(SearchImage);

            Dispatcher.BeginInvoke(() =>
            {
                contextmenu.GetType().GetProperty("MousePosition")?.SetValue(contextmenu, e.GetPosition(SearchImage));
                contextmenu.IsOpen = true;
            });
        }

        private void SearchContextMenu_OnOpening(object sender, Telerik.Windows.RadRoutedEventArgs e)
        {
            if (sender is RadContextMenu menu)
            {
                // An empty menu is rebuilt here, which also reloads the active search fields;
                // opening the menu always hides the results popup.
                if (menu.Items.Count == 0)
                {
                    BuildSearchMenu();
                }
            }

            ClosePopup();
        }

        private void ResultsListBox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Empty clicks and header rows are marked handled and return, so they neither close
            // the popup nor navigate.
            var selectedItem = ResultsListBox.SelectedItem;
            if (selectedItem == null)
            {
                e.Handled = true;
                return;
            }

            if (selectedItem is HeaderItem)
            {
                e.Handled = true;
                return;
            }

            ResultsPopup.IsOpen = false;
            switch (ResultsListBox.SelectedItem)
            {
                case Helium.Models.HeliumAlbum album:
                    GeneralAppHelpers.GetMainWindow.ShowAlbumsDetails(album.AlbumId);
                    break;
                case HeliumArtist artist:
                    GeneralAppHelpers.GetMainWindow.ShowArtistDetails(artist.ArtistId);
                    break;
                case HeliumTrack track:
                    // A single-track list is enqueued, then the queue's active track is played and
                    // listeners are told to refresh the play queue.
                    List<HeliumTrack> tracks = [track];
                    PlayQueueBusiness.EnqueueAndPlay(tracks);
                    Player.PlayTrack(PlayQueueBusiness.ActiveTrack, false);
                    EventAggregator.Publish(new RefreshPlayqueueEvent());
                    break;
            }
        }

        // ReSharper disable once CognitiveComplexity
        private static string EscapeForDynamicLink(string source)
        {
            // Doubles a backslash that precedes any lowercase ASCII letter before the text reaches
            // the track cache query; typed a\b becomes a\\b.
            for (var c = 'a'; c <= 'z'; c++)
            {
                source = source.Replace("\\" + c, "\\\\" + c);
            }

            return source.Replace("\\о", "\\\\o");
        }

        private async void OnSimpleSearchTimerTick(object sender, EventArgs e)
        {
            // Stopped first, so one pause gives one search; the next keystroke re-arms it.
            _simpleSearchTimer.Stop();

            // Each non-empty group adds a HeaderItem with its count and translated name, then a
            // CollectionContainer wrapping the hits. For example, 4 albums and no artists give a
            // header of 4 and the translated Albums, then the four albums.
            var res = new CompositeCollection();

            try
            {
                // ConfigureAwait(true) keeps the rest of the handler on the UI thread, where the
                // text box, the popup and the later synchronous queries are used.
                var albumResults = await AlbumViewBusiness.GetAlbumsFromCacheAsync(GlobalSearchTextBox.Text).ConfigureAwait(true);

                if (albumResults.Count > 0)
                {
                    res.Add(new HeaderItem { Header = albumResults.Count + " " + TranslationHelper.GetString("Albums", StringCasing.Normal) });
                    var container = new CollectionContainer { Collection = albumResults };
                    res.Add(container);
                }
            }
            catch (Exception ex)
            {
                // Album failures log a warning, while artist and track failures log an error;
                // either way the remaining groups are still searched.
                Log.Warning("SimpleSearchAlbums: " + ex.Message + " st: " + ex.StackTrace);
            }

            try
            {
                var artistResults = ArtistViewBusiness.GetArtistsFromCache(GlobalSearchTextBox.Text);
                if (artistResults.Count > 0)
                {
                    res.Add(new HeaderItem { Header = artistResults.Count + " " + TranslationHelper.GetString("Artists", StringCasing.Normal) });
                    var container = new CollectionContainer { Collection = artistResults };
                    res.Add(container);
                }
            }
            catch (Exception ex)
            {
                Log.Error("SimpleSearchArtists: " + ex.Message + " st: " + ex.StackTrace);
            }

            try
            {
                // Only the track query gets escaped text, and it also receives the active field
                // list.
                var escaped = EscapeForDynamicLink(GlobalSearchTextBox.Text);
                var trackResults = TrackViewBusiness.GetTracksFromCache(escaped, ActiveSearchFields);
                if (trackResults.Count > 0)
                {
                    res.Add(new HeaderItem { Header = trackResults.Count + " " + TranslationHelper.GetString("Tracks", StringCasing.Normal) });
                    var container = new CollectionContainer { Collection = trackResults };
                    res.Add(container);
                }
            }
            catch (Exception ex)
            {
                Log.Error("SimpleSearchTracks: " + ex.Message + " st: " + ex.StackTrace);
            }

            // The popup opens even when all three groups are empty or have failed.
            if (ViewModel != null) { ViewModel.Results = res; }

            ResultsPopup.IsOpen = true;
        }

        private void ClosePopup()
        {
            if (ResultsPopup.IsOpen)
            {
                ResultsPopup.IsOpen = false;
            }
        }

        // ReSharper disable once CognitiveComplexity
        private void ReopenPopup()
        {
            // Skipped when a reopen is already scheduled, when the popup is showing, or when the
            // text is under the three-character search threshold.
            if (_isReopeningGlobalSearch)
            {
                return;
            }

            if (ResultsPopup.IsOpen)
            {
                return;
            }

            if (GlobalSearchTextBox.Text.Length < 3)
            {
                return; // no empty search popup at start
            }

            _isReopeningGlobalSearch = true;

            // A fresh one-shot timer delays the reopen by the same 650 ms. Its handler stops it,
            // shows the popup, scrolls to the first row and clears the flag, so later focus or
            // clicks can reopen again.
            var tmr = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(650) };
            tmr.Tick += (_, _) =>
            {
                tmr.Stop();

                ResultsPopup.IsOpen = true;

                if (ResultsListBox.Items.Count > 0)
                {
                    ResultsListBox.ScrollIntoView(ResultsListBox.Items[0]);
                }

                _isReopeningGlobalSearch = false;
            };

            tmr.Start();
        }

        public void InvokeSearch(string expr)
        {
            // Null or empty text does nothing; otherwise a pending debounce is cancelled and the
            // popup is closed before the results view event is published.
            if (string.IsNullOrEmpty(expr) == true) { return; }
            _simpleSearchTimer.Stop();
            if (ResultsPopup.IsOpen == true) { ResultsPopup.IsOpen = false; }
            ShowSearchResultsViewWithSearch(expr);
        }

        public void ShowSearchResultsViewWithSearch(string searchArg, bool addToHistory = true, int tab = -1)
        {
            // Only publishes; with the default arguments the event carries AddToHistory true and
            // Tab -1.
            EventAggregator.Publish(new ShowSearchResultsFromSearchEvent
            {
                SearchArg = searchArg,
                Tab = tab,
                AddToHistory = addToHistory
            });
        }

        private void BuildSearchMenu()
        {
            // The active field list (the track title, artist, album and album artist until the user chose others); the
            // search menu is built from it.
            _simpleSearchFields = ServiceLocator.Instance.Resolve<Helium.App.Classes.ISimpleSearchService>().ActiveFields;
            // A new header item is created on every call and filled with the active fields by
            // MainViewHelpers.
            _groupFieldMenuItem = new RadMenuItem { Header = TranslationHelper.GetString("SimpleSearchTrackFields", StringCasing.Normal), Name = "GroupFieldItem" };
            MainViewHelpers.BuildSearchMenu(SearchContextMenu, _groupFieldMenuItem, _simpleSearchFields);
        }

        private void AlbumHyperlink_Click(object sender, RoutedEventArgs e)
        {
            // Only clicks whose original source is a Hyperlink are handled; its Tag must parse as
            // an integer album id, otherwise nothing opens.
            if (e.OriginalSource is not Hyperlink h) { return; }

            if (int.TryParse(h.Tag.ToString(), out var id))
            {
                GeneralAppHelpers.GetMainWindow.ShowAlbumsDetails(id);
            }
        }
    }
}
