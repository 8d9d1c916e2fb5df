/*
 * Debounces typing in a search box, looks up albums, artists and tracks, and lists up to fifteen
 * hits per group in a popup. Each text change restarts a timer, and its tick runs either the
 * caller's SearchFunction or the built-in cache lookups, cancelling any search still in flight.
 * Results are flattened on a worker thread, with a ShowMoreItem added when a group is cut short,
 * then bound to a grouped list on the UI thread. The last nonempty results are cached with their
 * text and shown again on refocus. Picking an entry opens it, plays it or raises SearchExecuted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using System.Diagnostics;
using Helium.App.Classes;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Events;
using Helium.App.Models.Types;
using Helium.Business.Interfaces;
using Helium.Dal.Core.Types;
using Telerik.Windows;
using Telerik.Windows.Controls;

namespace Helium.App.UserControls;

public class SearchResultWrapper
{
    public string GroupName { get; set; } = string.Empty;
    public object Item { get; set; }
}

public class SearchExecutedEventArgs : EventArgs
{
    public string SearchText { get; set; } = string.Empty;
}

/// <summary>
/// Entry placed after the first 15 items of a group when that group has more; selecting it raises
/// SearchExecuted instead of opening an item. For a group of 40 tracks it holds GroupType "Tracks",
/// ShownCount 15 and TotalCount 40.
/// </summary>
public class ShowMoreItem
{
    public int ShownCount { get; set; }
    public string GroupType { get; set; } = string.Empty;
    public int TotalCount { get; set; }
}

public partial class NewMainSearchUserControl
{
    /// <summary>
    /// Last nonempty results and the box text at the time they were shown. Both are set together in
    /// DisplayResultsAsync and cleared together on a text change or an empty result, so
    /// SearchTextBox_GotFocus only replays results that match the current text.
    /// </summary>
    private CompositeCollection _cachedResults;
    private string _cachedSearchText;
    private List<SimpleSearchField> _simpleSearchFields;
    private RadMenuItem _groupFieldMenuItem;

    /// <summary>
    /// Debounce timer. TextChanged stops and restarts it, so it ticks only once typing has paused
    /// for SEARCH_DELAY_MS.
    /// </summary>
    private DispatcherTimer _searchTimer;
    /// <summary>
    /// Belongs to the newest search. PerformSearchAsync cancels it before replacing it, which lets
    /// an older search see its token cancelled and drop its results.
    /// </summary>
    private CancellationTokenSource _searchCancellationTokenSource;
    private const int SEARCH_DELAY_MS = 650;
    private const int MIN_SEARCH_LENGTH = 3;

    /// <summary>
    /// Each of these properties goes back to ServiceLocator.Instance on every access instead of
    /// keeping the service in a field.
    /// </summary>
    private static IAlbumViewBusiness AlbumViewBusiness => ServiceLocator.Instance.AlbumViewBusiness;
    private static IArtistViewBusiness ArtistViewBusiness => ServiceLocator.Instance.ArtistViewBusiness;
    private static ITrackViewBusiness TrackViewBusiness => ServiceLocator.Instance.TrackViewBusiness;
    private static IPlayQueueBusiness PlayQueueBusiness => ServiceLocator.Instance.PlayQueueBusiness;
    
    private static Helium.App.Classes.BassHelpers.IBassPlayer Player => ServiceLocator.Instance.BassPlayer;
    private static IEventAggregator EventAggregator => ServiceLocator.Instance.EventAggregator;
    private static Helium.Abstractions.Interfaces.IImLog Log => ServiceLocator.Instance.Log;
    
    private static ISimpleSearchService SimpleSearchSearchService =>
        ServiceLocator.Instance.Resolve<ISimpleSearchService>();

    /// <summary>
    /// Raised on Return with at least MIN_SEARCH_LENGTH characters and when a ShowMoreItem is
    /// selected; AutoSearchTriggered is raised on each debounced timer tick just before the search
    /// runs.
    /// </summary>
    public event EventHandler<SearchExecutedEventArgs> SearchExecuted;
    public event EventHandler<SearchExecutedEventArgs> AutoSearchTriggered;

    /// <summary>
    /// When set, replaces the built-in lookup in PerformSearchAsync; it gets the search text and
    /// the token of the current search, and its groups are flattened in the order it returns them.
    /// </summary>
    public Func<string, CancellationToken, Task<CompositeCollection>> SearchFunction { get; set; }

    /// <summary>
    /// Binds two-way by default, and SearchTextBox_TextChanged copies the box text into it, so a
    /// binding sees every edit and InternalPerformSearch can read the current text from it.
    /// </summary>
    public static readonly DependencyProperty SearchTextProperty =
        DependencyProperty.Register(nameof(SearchText), typeof(string), typeof(NewMainSearchUserControl),
            new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

    public string SearchText
    {
        get => (string)GetValue(SearchTextProperty);
        set => SetValue(SearchTextProperty, value);
    }

    /// <summary>
    /// Defaults to "Search..."; the change callback copies each new value into WatermarkTextBlock.
    /// </summary>
    public static readonly DependencyProperty WatermarkProperty =
        DependencyProperty.Register(nameof(Watermark), typeof(string), typeof(NewMainSearchUserControl),
            new PropertyMetadata("Search...", OnWatermarkChanged));

    public string Watermark
    {
        get => (string)GetValue(WatermarkProperty);
        set => SetValue(WatermarkProperty, value);
    }

    public NewMainSearchUserControl()
    {
        InitializeComponent();
        // The timer has to exist before any TextChanged handler can run, because that handler
        // restarts it.
        InitializeSearchTimer();
        
        // Builds the context menu from the search service's active fields when the control is
        // created; SearchContextMenu_OnOpening builds it again if it is ever empty.
        BuildSearchMenu();

        ResultsPopup.Opened += (s, e) => Debug.WriteLine("Popup OPENED");
        ResultsPopup.Closed += (s, e) => Debug.WriteLine("Popup CLOSED");
        SearchTextBox.GotFocus += (s, e) => Debug.WriteLine("TextBox GOT FOCUS");
        SearchTextBox.LostFocus += (s, e) => Debug.WriteLine("TextBox LOST FOCUS");
        ResultsListBox.GotFocus += (s, e) => Debug.WriteLine("ListBox GOT FOCUS");
        ResultsListBox.LostFocus += (s, e) => Debug.WriteLine("ListBox LOST FOCUS");

        EventManager.RegisterClassHandler(typeof(UIElement), UIElement.GotFocusEvent,
            new RoutedEventHandler((s, e) => { }));

        ResultsPopup.PreviewMouseDown += (s, e) => Debug.WriteLine("Popup PREVIEW mouse down");
        ResultsPopup.MouseDown += (s, e) => Debug.WriteLine("Popup VIEW mouse down");

        ResultsPopup.LostMouseCapture += (s, e) => Debug.WriteLine("Popup LOST MOUSE CAPTURE");
    }

    private void InitializeSearchTimer()
    {
        _searchTimer = new DispatcherTimer {
            Interval = TimeSpan.FromMilliseconds(SEARCH_DELAY_MS)
        };
        _searchTimer.Tick += SearchTimer_Tick;
    }

    private static void OnWatermarkChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is NewMainSearchUserControl control)
        {
            // A null value shows as empty text rather than failing.
            control.WatermarkTextBlock.Text = e.NewValue?.ToString() ?? string.Empty;
        }
    }

    private void SearchTextBox_TextChanged(object sender, TextChangedEventArgs e)
    {
        Debug.WriteLine("TextBox_TextChanged");
            
        // Keeps the dependency property in step with the box on every edit.
        SearchText = SearchTextBox.Text;

        // Clear cache if text changed
        if (SearchTextBox.Text != _cachedSearchText)
        {
            _cachedResults = null;
            _cachedSearchText = null;
        }

        // Toggle watermark visibility
        WatermarkTextBlock.Visibility = string.IsNullOrEmpty(SearchTextBox.Text)
            ? Visibility.Visible
            : Visibility.Collapsed;

        // Restart the delayed search
        _searchTimer?.Stop();

        // Below three characters there is no search, so the popup is closed at once instead of
        // showing results for older, longer text. Example: deleting "abc" back to "ab" stops the
        // timer and hides the list.
        if (!string.IsNullOrEmpty(SearchTextBox.Text) &&
            SearchTextBox.Text.Length >= MIN_SEARCH_LENGTH)
        {
            // Stop followed by Start resets the full 650 ms delay, so typing "abcd" quickly causes
            // one search 650 ms after "d", not one per key.
            _searchTimer?.Start();
        }
        else
        {
            ResultsPopup.IsOpen = false;
        }
    }

    private void SearchTextBox_KeyDown(object sender, KeyEventArgs e)
    {
        // Quick response on keyboard interactions
        switch (e.Key)
        {
            // Quick response on Return
            case Key.Return:
                // With fewer than MIN_SEARCH_LENGTH characters, Return is left unhandled and
                // passes on to other handlers.
                if (SearchTextBox.Text.Length >= MIN_SEARCH_LENGTH)
                {
                    _searchTimer?.Stop();
                    // Return skips the pending auto search and the popup and hands the text
                    // straight to SearchExecuted subscribers.
                    ResultsPopup.IsOpen = false;
                    SearchExecuted?.Invoke(this, new SearchExecutedEventArgs
                    {
                        SearchText = SearchTextBox.Text
                    });
                    e.Handled = true;
                }

                break;
            // Quick response on Escape
            case Key.Escape:
                ResultsPopup.IsOpen = false;
                e.Handled = true;
                break;
            case Key.Down:
                // Focus moves to the first entry without selecting it, because a selection acts on
                // the entry at once, opening it or playing it.
                if (ResultsPopup.IsOpen && ResultsListBox.Items.Count > 0)
                {
                    // ContainerFromItem returns null when the first container has not been
                    // generated yet; then only the list box itself gets focus.
                    ResultsListBox.Focus();
                    // Element navigation
                    (ResultsListBox.ItemContainerGenerator.ContainerFromItem(ResultsListBox.Items[0]) as UIElement)?.Focus();
                    e.Handled = true;
                }

                break;
        }
    }

    private async void SearchTimer_Tick(object sender, EventArgs e)
    {
        // Stopping here makes the tick run once per pause in typing rather than repeating every
        // interval.
        _searchTimer?.Stop();

        var searchText = SearchTextBox.Text;
        // The text is checked again because it may have changed since the timer started.
        if (searchText.Length < MIN_SEARCH_LENGTH)
        {
            return;
        }

        // Neue Subscriber-Event auslösen
        AutoSearchTriggered?.Invoke(this, new SearchExecutedEventArgs { SearchText = searchText });

        // Runs on the UI thread; the await lets typing continue while the search is in flight.
        await PerformSearchAsync(searchText);
    }

    private async Task PerformSearchAsync(string searchText)
    {
        Stopwatch swTotal = new Stopwatch();
        swTotal.Start();
        // Cancel all previous search.
        _searchCancellationTokenSource?.Cancel();
        _searchCancellationTokenSource = new CancellationTokenSource();
        var token = _searchCancellationTokenSource.Token;
        try
        {
            var sw = Stopwatch.StartNew();
            CompositeCollection results;
            if (SearchFunction != null)
            {
                results = await SearchFunction(searchText, token);
            }
            else
            {
                results = await GetSearchResultsAsync(searchText, token);
            }

            // The default lookup does not check the token, so this check after the await is what
            // drops results that a newer search has overtaken.
            if (token.IsCancellationRequested)
            {
                Debug.WriteLine("Search cancelled after database query");
                return;
            }

            sw.Restart();
            await DisplayResultsAsync(results);
        }
        catch (OperationCanceledException)
        {
            Debug.WriteLine("Search was cancelled.");
        }
    }

    private async Task DisplayResultsAsync(CompositeCollection results)
    {
        var sw = Stopwatch.StartNew();
           
        // An empty collection closes the popup and clears the cache, so refocusing the box shows
        // nothing stale.
        if (results.Count == 0)
        {
            _cachedResults = null;
            _cachedSearchText = null;
            ResultsPopup.IsOpen = false;
            Debug.WriteLine($" - No results");
            return;
        }

        _cachedResults = results;
        // Stores the box text as it is when the results are shown, which is what
        // SearchTextBox_GotFocus compares against.
        _cachedSearchText = SearchTextBox.Text;
            
        sw.Restart();
            
        // Reset ItemsSource to prevent stale layout measurements
        ResultsListBox.ItemsSource = null;
            
        // The popup opens with an empty list while the items are flattened in the background.
        ResultsPopup.IsOpen = true;

        sw.Restart();

        // Background
        var flattenedItems = await Task.Run(() =>
        {
            var items = new List<object>();

            foreach (var group in results)
            {
                // Groups are matched by element type in the order they appear in results; a group
                // that is not artists, albums or tracks adds nothing.
                switch (group)
                {
                    case IEnumerable<HeliumArtist>
                        artists:
                    {
                        // Copying to a list lets Count and Take use one enumeration of the group.
                        var artistList = artists.ToList();
                        items.AddRange(artistList.Take(15));
                        // The ShowMoreItem is only added when more than 15 exist; exactly 15 shows
                        // all of them with no extra entry.
                        if (artistList.Count > 15)
                        {
                            items.Add(new ShowMoreItem
                            {
                                GroupType = "Artists",
                                TotalCount = artistList.Count,
                                ShownCount = 15
                            });
                        }

                        break;
                    }
                    case IEnumerable<Helium.Models.HeliumAlbum>
                        albums:
                    {
                        var albumList = albums.ToList();
                        items.AddRange(albumList.Take(15));
                        if (albumList.Count > 15)
                        {
                            items.Add(new ShowMoreItem
                            {
                                GroupType = "Albums",
                                TotalCount = albumList.Count,
                                ShownCount = 15
                            });
                        }

                        break;
                    }
                    case IEnumerable<HeliumTrack>
                        tracks:
                    {
                        var trackList = tracks.ToList();
                        items.AddRange(trackList.Take(15));
                        if (trackList.Count > 15)
                        {
                            items.Add(new ShowMoreItem
                            {
                                GroupType = "Tracks",
                                TotalCount = trackList.Count,
                                ShownCount = 15
                            });
                        }

                        break;
                    }
                }
            }

            return items;
        });

        sw.Restart();

        // Send is the highest dispatcher priority, so the binding runs ahead of other queued UI
        // work.
        await Dispatcher.InvokeAsync(() =>
        {
            ResultsListBox.ItemsSource = flattenedItems;
            // Each new list gets its own default view; clearing first still guarantees exactly one
            // group description on it.
            var collectionView = CollectionViewSource.GetDefaultView(ResultsListBox.ItemsSource);
            collectionView.GroupDescriptions.Clear();
            collectionView.GroupDescriptions.Add(new PropertyGroupDescription(string.Empty, new TypeToGroupConverter()));
        }, DispatcherPriority.Send);
    }
    
    /// <summary>
    /// Perform a search
    /// </summary>    
    private async Task<CompositeCollection> GetSearchResultsAsync(string searchText, CancellationToken token)
    {
        // The lookups read the SearchText property rather than taking the text as an argument.
        return await InternalPerformSearch();
    }

    private void ResultsListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        // Sending immediate results 
        if (ResultsListBox.SelectedItem != null)
        {
            switch (ResultsListBox.SelectedItem)
            {
                case ShowMoreItem:
                    ResultsPopup.IsOpen = false;
                    // Open search page
                    SearchExecuted?.Invoke(this, new SearchExecutedEventArgs { SearchText = SearchTextBox.Text });
                    break;
                case Helium.Models.HeliumAlbum album:
                    GeneralAppHelpers.GetMainWindow.ShowAlbumsDetails(album.AlbumId, true);
                    break;
                case HeliumArtist artist:
                    GeneralAppHelpers.GetMainWindow.ShowArtistDetails(artist.ArtistId, true);
                    break;
                case HeliumTrack selectedTrack:
                {
                        // The selected track is queued alone and played, and the play queue view
                        // is told to refresh.
                        List<HeliumTrack> trackList = [selectedTrack];
                        
                        PlayQueueBusiness.EnqueueAndPlay(trackList);
                        Player.PlayTrack(PlayQueueBusiness.ActiveTrack, forceChangeFile: false, true);
                        
                        EventAggregator.Publish(new RefreshPlayqueueEvent());
                        break;
                    }
            }

            // Every kind of selection closes the popup after acting on it.
            ResultsPopup.IsOpen = false;
        }
    }

    /// <summary>
    /// Clear the selection when the popup closes
    /// </summary>
    private void ResultsPopup_Closed(object sender, EventArgs e)
    {
        Debug.WriteLine("Popup closed - clearing selection");
        // Clear selection when popup closes
        ResultsListBox.SelectedItem = null;
    }

    /// <summary>
    /// Open the context menu
    /// </summary>    
    private void SearchIconButton_Click(object sender, RoutedEventArgs e)
    {
        // The menu is placed below the search icon each time before it opens.
        SearchContextMenu.Placement = PlacementMode.Bottom;
        SearchContextMenu.PlacementTarget = SearchIconButton;
        SearchContextMenu.IsOpen = true;
    }

    /// <summary>
    /// Clear the search text and close the results
    /// </summary>    
    private void ClearSearch_Click(object sender, RoutedEventArgs e)
    {
        // Clearing the text raises TextChanged, which stops the timer and shows the watermark; the
        // popup is closed here as well.
        SearchTextBox.Clear();
        ResultsPopup.IsOpen = false;
        SearchTextBox.Focus();
    }
    
    /// <summary>
    /// Open the album details for the clicked album hyperlink
    /// </summary>    
    private void AlbumHyperlink_Click(object sender, RoutedEventArgs e)
    {
        if (e.OriginalSource is not Hyperlink hyperlink)
            return;
            
        // The Tag text must parse as an int album id; any other value makes the click do nothing.
        if (int.TryParse(hyperlink.Tag.ToString(), out var albumId))
        {
            GeneralAppHelpers.GetMainWindow.ShowAlbumsDetails(albumId, true);
        }
    }

    /// <summary>
    /// Doubles each backslash and changes nothing else; for example the two characters a\b become
    /// a\\b.
    /// </summary>
    private static string EscapeForDynamicLink(string source) {
        return source
            .Replace(@"\", @"\\");
    }

    /// <summary>
    /// Internal method of performing a search with the options
    /// </summary>
    private async Task<CompositeCollection> InternalPerformSearch()
    {
        Stopwatch swTotal = new Stopwatch();
        swTotal.Start();
        
        var sw = Stopwatch.StartNew();

        // Groups are added in the order albums, artists, tracks, and only when they are nonempty,
        // so an empty CompositeCollection means no hits at all.
        var result = new CompositeCollection();

        // Each lookup has its own try so one failing group is logged and left out while the others
        // still return; album failures are logged as warnings, the others as errors.
        try
        {
            var albumsFromCacheResult = await AlbumViewBusiness.GetAlbumsFromCacheAsync(searchText: this.SearchText);
            if (albumsFromCacheResult.Count > 0)
            {
                result.Add(albumsFromCacheResult);
            }
        }
        catch (Exception e)
        {
            Log.Warning($"SimpleSearchAlbums: {e.Message} st: {e.StackTrace}");
        }

        sw.Restart();
        // Search artists
        try
        {
            // Unlike the album lookup this call is synchronous and runs on the calling thread.
            var artistsFromCacheResult = ArtistViewBusiness.GetArtistsFromCache(searchText: this.SearchText);
            if (artistsFromCacheResult.Count > 0)
            {
                result.Add(artistsFromCacheResult);
            }
        }
        catch (Exception e)
        {
            Log.Error($"SimpleSearchArtists: {e.Message} st: {e.StackTrace}");
        }

        sw.Restart();
        // Search tracks
        try
        {
            // Escape backslashes before filtering
            var filterText = EscapeForDynamicLink(this.SearchText);
                
            // Track matching uses the fields currently active in the search service, the same list
            // the context menu is built from.
            var trackSearchResult =
                TrackViewBusiness.GetTracksFromCache(filterText, SimpleSearchSearchService.ActiveFields);
            if (trackSearchResult.Count > 0)
            {
                result.Add(trackSearchResult);
            }
        }
        catch (Exception e)
        {
            Log.Error($"SimpleSearchTracks: {e.Message} st: {e.StackTrace}");
        }

        swTotal.Stop();
            
        return result;
    }

    private void BuildSearchMenu()
    {
        // The field list is read from the service here and handed on together with the new group
        // menu item.
        _simpleSearchFields = SimpleSearchSearchService.ActiveFields;
        _groupFieldMenuItem = new RadMenuItem {
            Header = TranslationHelper.GetString("SimpleSearchTrackFields"),
            Name = "GroupFieldItem"
        };
        // Use shared MainViewHelpers to build the search menu
        MainViewHelpers.BuildSearchMenu(
            SearchContextMenu,
            _groupFieldMenuItem,
            _simpleSearchFields);
    }

    /// <summary>
    /// Handles GotFocus event for the search text box, displaying cached results
    /// when available and appropriate criteria are met.
    /// </summary>
    private void SearchTextBox_GotFocus(object sender, RoutedEventArgs e)
    {
        // Check cache validity and display results asynchronously
        if (_cachedResults != null &&
            _cachedSearchText == SearchTextBox.Text &&
            SearchTextBox.Text.Length >= MIN_SEARCH_LENGTH)
        {
            // Loaded priority runs the display after pending layout work, and the IsFocused check
            // skips it if focus has left the box in the meantime.
            Dispatcher.BeginInvoke(new Action(async () =>
            {
                // Additional safety check if focus changed in the meantime
                if (SearchTextBox.IsFocused)
                {
                    await DisplayCachedResultsAsync();
                }
            }), DispatcherPriority.Loaded);
        }
    }

    /// <summary>
    /// Displays cached search results asynchronously, managing popup state and ensuring focus behavior.
    /// </summary>
    private async Task DisplayCachedResultsAsync()
    {
        // The cache may have been cleared between the focus event and this call.
        if (_cachedResults == null)
            return;

        // Flatten results in the background thread
        var flattenedItems = await Task.Run(() =>
        {
            var items = new List<object>();

            foreach (var group in _cachedResults)
            {
                switch (group)
                {
                    case IEnumerable<HeliumArtist>
                        artists:
                    {
                        var artistList = artists.ToList();
                        items.AddRange(artistList.Take(15));
                        if (artistList.Count > 15)
                        {
                            items.Add(new ShowMoreItem
                            {
                                GroupType = "Artists",
                                TotalCount = artistList.Count,
                                ShownCount = 15
                            });
                        }

                        break;
                    }
                    case IEnumerable<Helium.Models.HeliumAlbum>
                        albums:
                    {
                        var albumList = albums.ToList();
                        items.AddRange(albumList.Take(15));
                        if (albumList.Count > 15)
                        {
                            items.Add(new ShowMoreItem
                            {
                                GroupType = "Albums",
                                TotalCount = albumList.Count,
                                ShownCount = 15
                            });
                        }

                        break;
                    }
                    case IEnumerable<HeliumTrack>
                        tracks:
                    {
                        var trackList = tracks.ToList();
                        items.AddRange(trackList.Take(15));
                        if (trackList.Count > 15)
                        {
                            items.Add(new ShowMoreItem
                            {
                                GroupType = "Tracks",
                                TotalCount = trackList.Count,
                                ShownCount = 15
                            });
                        }

                        break;
                    }
                }
            }

            return items;
        });

        // Ensure Popup is closed first (in case it is still open)
        ResultsPopup.IsOpen = false;

        // The popup is closed and opened again rather than left open, with a short pause between
        // the two.
        await Task.Delay(10); // Short delay for UI refresh

        // Reset ItemsSource to prevent stale layout measurements
        ResultsListBox.ItemsSource = null;

        // Open Popup
        ResultsPopup.IsOpen = true;

        // Binding results on the UI thread using high priority
        await Dispatcher.InvokeAsync(() =>
        {
            // We provide the ItemsSource with a freshly prepared flattened collection
            ResultsListBox.ItemsSource = flattenedItems;
            // A new default view is grouped each time because a new list is bound.
            var collectionView = CollectionViewSource.GetDefaultView(ResultsListBox.ItemsSource);
            collectionView.GroupDescriptions.Clear();
            collectionView.GroupDescriptions.Add(new PropertyGroupDescription(string.Empty, new TypeToGroupConverter()));
        }, DispatcherPriority.Send);

        // Let the first render pass complete
        await Dispatcher.InvokeAsync(() =>
        {
        }, DispatcherPriority.Loaded);

        // Briefly capture and release the mouse on the popup content
        await Dispatcher.InvokeAsync(() =>
        {
            // Mouse capture is taken on the popup content and its subtree, then released at once,
            // at Input priority after the layout pass.
            if (ResultsPopup.Child is UIElement popupChild)
            {
                Mouse.Capture(popupChild, CaptureMode.SubTree);
                Mouse.Capture(null);
            }
        }, DispatcherPriority.Input);
    }
    
    /// <summary>
    /// Depth-first search that checks each child before descending into it and returns the first
    /// descendant of type T; a null parent or no match gives null.
    /// </summary>
    private static T FindVisualChild<T>(DependencyObject parent) where T : DependencyObject
    {
        if (parent == null)
            return null;

        for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
        {
            var child = VisualTreeHelper.GetChild(parent, i);
            if (child is T result)
                return result;

            var childResult = FindVisualChild<T>(child);
            if (childResult != null)
                return childResult;
        }

        return null;
    }
    
    private void SearchContextMenu_OnOpening(object sender, RadRoutedEventArgs e)
    {
        // An empty menu is rebuilt from the active fields before it shows.
        var ctx = sender as RadContextMenu;

        // If for some reason there are no items, rebuild them
        if (ctx != null && ctx.Items.Count == 0)
        {
            BuildSearchMenu();
        }
       
        // The results popup is closed when the menu opens, so the two are not shown at once.
        if (ResultsPopup.IsOpen)
        {
            ResultsPopup.IsOpen = false;
        }
    }
}
