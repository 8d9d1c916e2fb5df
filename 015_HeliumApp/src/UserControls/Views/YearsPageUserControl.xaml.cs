/*
 * Shows a sidebar list of years and, for the selected year, four tabs: albums, tracks, an insight
 * panel and a connections graph. Changing the year runs UpdateResults, which loads the view
 * model's tracks and the album view model's albums. It feeds them to the album list box and the
 * embedded tracks page, then picks which tab stays visible. Text typed in the filter box is
 * debounced by a 650 ms DispatcherTimer, while the advanced filter control saves to the years
 * filter file and forces a full refresh. Most interface members dispatch on _vm.ActiveView, so
 * callers get files, commands and status text from whichever tab is showing. App-wide events reach
 * the page only after SubscribeToEvents has been called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using Helium.App.Features.ContextMenuDesigner;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Commands;
using Helium.App.Infrastructure.Events;
using Helium.App.Infrastructure.Interfaces;
using Helium.App.Models;
using Helium.App.Models.Helpers;
using Helium.App.Models.Types;
using Helium.App.ViewModels;
using Helium.Business.Interfaces;
using Telerik.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.DragDrop;
using TalrofenHelpers = Helium.App.Models.Helpers.TalrofenHelpers;
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Interfaces.Models;
using Helium.Abstractions.Types;
using Helium.App.Classes;
using Helium.App.Dal.Interfaces;
using Helium.Models;


namespace Helium.App.UserControls.Views;

public partial class YearsPageUserControl : HelpBaseUserControl, ISelectFile, IActiveView, IStatusbar, IContentUnloader, IEventAwareControl
{
    /// <summary>
    /// Separate view model for the album tab, bound to AlbumsRoot; its SelectedAlbum is kept equal
    /// to _vm.SelectedAlbum by the selection and context menu handlers.
    /// </summary>
    private readonly AlbumViewModel _albumVm;
    private readonly YearPageVm _vm;
    public YearPageVm Vm => _vm;
    /// <summary>
    /// These service properties resolve through ServiceLocator.Instance on every access rather than
    /// caching the instance.
    /// </summary>
    private static IEventAggregator EventAggregator => ServiceLocator.Instance.EventAggregator;
    private static IAlbumViewBusiness AlbumViewBusiness => ServiceLocator.Instance.AlbumViewBusiness;
    private static INavigationStack NavigationStack => ServiceLocator.Instance.Resolve<INavigationStack>();
    private static IImLog Log => ServiceLocator.Instance.Log;
    private static IHeliumTracksCache HeliumTracksCache => ServiceLocator.Instance.TracksCache;
    private static IHeliumArtistCache HeliumArtistCache => ServiceLocator.Instance.ArtistCache;
    /// <summary>
    /// One-shot debounce timer for FilterTextBox; OnTimerTick stops it before doing any work.
    /// </summary>
    private readonly DispatcherTimer _timer;
    /// <summary>
    /// Set by SetNeedsRefresh so the next Loaded refreshes again; cleared at the end of
    /// RefreshAsync.
    /// </summary>
    private bool _needsRefresh;
    /// <summary>
    /// Records that a year selection arrived while UpdateResults was busy, so the finally block can
    /// run it once more.
    /// </summary>
    private bool _resultsPending;
    /// <summary>
    /// False until the first refresh; the first Loaded uses it to trigger the initial load.
    /// </summary>
    private bool _isLoaded;
    /// <summary>
    /// Tracks tab content, hosted in MainContentPresenter and fed the year's tracks by
    /// UpdateResults.
    /// </summary>
    private readonly TracksPageUserControl _tracksPage = new("YearPage");
    /// <summary>
    /// Year to select on the next Loaded; -1 means none, and it is reset to -1 once applied.
    /// </summary>
    public int LoadYear = -1;
    public string SelectedFolder => string.Empty;

    /// <summary>
    /// Wires the album view model, the embedded tracks page, the tab buttons, the filter control,
    /// the debounce timer, shortcuts and drag handlers; the view model must exist before the tab
    /// and filter handlers can use it.
    /// </summary>
    public YearsPageUserControl()
    {
        InitializeComponent();
        _vm = new YearPageVm();
        _albumVm = new AlbumViewModel();
        // Redraws one album by id; if the id is not in the current album list, RefreshItem
        // receives null.
        _albumVm.RedrawItemAction += (id, newImagePath) =>
        {
            var item = _albumVm.Albums.FirstOrDefault(x => x.AlbumId == id);
            AlbumsListBox.RefreshItem(item, newImagePath);
        };
        _albumVm.RedrawParentAction += _ => AlbumsListBox.RefreshItems();
        AlbumsRoot.DataContext = _albumVm;
        _albumVm.BindInterfaces(null, this);
        _albumVm.SetFocusToListBoxAction += () => AlbumsListBox.SetFocusToListbox();
        _vm.ToggleFilterAction += HideShowFilter;
        DataContext = _vm;
        // The embedded tracks page gets its own filter control and apply button hidden, because
        // this page's filter controls drive its contents.
        _tracksPage.TracksControl.SetTag("Years");
        _tracksPage.NoViewChangeEvent = true;
        _tracksPage.FilterControl.Visibility = Visibility.Collapsed;
        _tracksPage.ApplyButton.Visibility = Visibility.Collapsed;
        MainContentPresenter.Content = _tracksPage;
        AlbumsListBox.AlbumSelectedAction += OnAlbumSelectedAction;
        AlbumsListBox.GetAlbumByExpression += OnGetAlbumByExpression;
        RebuildContextMenu();
        var width = HeliumGlobal.Instance.YearsLeftSidebarWidth;
        
        // A stored width below 10 counts as unset and falls back to 224; for example a saved 0
        // gives a 224 px sidebar.
        if (width < 10)
            width = 224;
        LSB.Width = new GridLength(width);
        AlbumsButton.OnSelected += (_, _) => ShowAlbums();
        TracksButton.OnSelected += (_, _) => ShowTracks();
        InsightTabButton.OnSelected += (_, _) => ShowYearInsightAsync();
        ConnectionsButton.OnSelected += (_, _) => ShowYearConnectionsAsync();
        FilterControl.HorisontalFilterView = HorisontalFilterView.Years;
        // Applying saves the filter to the years filter file, stores it globally and reloads the
        // year list; reset does the same with an empty filter.
        FilterControl.ApplyFilterAction += async (filter) =>
        {
            FilterControl.SaveFilter(TalrofenHelpers.YearsFilterFile);
            HeliumGlobal.Instance.ActiveYearFilter = filter;
            await RefreshAsync();
        };
        FilterControl.ResetFilterAction += async () =>
        {
            FilterControl.SaveFilter(TalrofenHelpers.YearsFilterFile);
            HeliumGlobal.Instance.ActiveYearFilter = string.Empty;
            await RefreshAsync();
        };
        // The saved filter is loaded before HideShowFilter decides which filter UI is visible.
        FilterControl.LoadFilter(TalrofenHelpers.YearsFilterFile);
        HideShowFilter();
        _tracksPage.ViewHasSimpleFilter = true;
        _timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(650) };
        _timer.Tick += OnTimerTick;
        BindShortCuts();
        // Dragging from the album list drags the tracks of the selected album, see OnDragInit.
        DragDropManager.AddDragInitializeHandler(AlbumsListBox, OnDragInit);
        DragDropManager.AddGiveFeedbackHandler(AlbumsListBox, OnGiveFeedback);
        ApplyTemplates();
        // Unloaded detaches the timer's Tick; YearPage_OnLoaded attaches it again.
        Unloaded += YearsPageUserControl_Unloaded;
    }

    /// <summary>
    /// Stopping the timer keeps a pending debounce from firing while the page is off screen.
    /// </summary>
    private void YearsPageUserControl_Unloaded(object sender, RoutedEventArgs e)
    {
        _timer.Stop();
        _timer.Tick -= OnTimerTick;
    }

    /// <summary>
    /// Runs when the album context menu opens: copies the list box selection into both view models
    /// so the menu items are enabled and stamped for that album id.
    /// </summary>
    private void AlbumMenuOpeningAction(RadContextMenu menu)
    {
        _vm.SelectedAlbum = AlbumsListBox.SelectedItem();
        _albumVm.SelectedAlbum = _vm.SelectedAlbum;
        ContextMenuBuilder.EnableAlbumItems(menu, _albumVm.ContextMenuHandlerCommand, _vm.SelectedAlbumId);
        menu.StampAlbumId(_vm.SelectedAlbumId);
    }

    /// <summary>
    /// Rebuilt from the album context menu file at construction and again on
    /// AlbumViewContextMenuChangedEvent.
    /// </summary>
    private void RebuildContextMenu()
    {
        var contextMenu = ContextMenuBuilder.Build(TalrofenHelpers.AlbumContextMenuFile, _albumVm.ContextMenuHandlerCommand, ContextMenuTypes.AlbumView, AlbumMenuOpeningAction);
        RadContextMenu.SetContextMenu(AlbumsListBox.AlbumsListBox, contextMenu);
    }

    /// <summary>
    /// Type-ahead lookup: first listed album whose name starts with the typed text, ignoring case
    /// in the current culture; "be" matches "Best Of", and no match returns null.
    /// </summary>
    private HeliumAlbum OnGetAlbumByExpression(string expression)
    {
        return _albumVm.Albums.FirstOrDefault(x => x.AlbumName.StartsWith(expression, StringComparison.CurrentCultureIgnoreCase));
    }

    private void OnAlbumSelectedAction(HeliumAlbum album)
    {
        _vm.SelectedAlbum = album;
        _albumVm.SelectedAlbum = album;
    }

    private void ApplyTemplates()
    {
        AlbumsListBox.ApplyTemplates();
    }

    public void SubscribeToEvents()
    {
        EventAggregator.Subscribe<BpmUpdatedEvent>(OnBpmUpdated);
        EventAggregator.Subscribe<AdvancedFilterToggledEvent>(OnAdvancedFilterToggled);
        EventAggregator.Subscribe<DropOperationCompletedEvent>(OnDropOperationCompleted);
        EventAggregator.SubscribeAsync<OptionsUpdatedEvent>(OnOptionsUpdated);
        EventAggregator.Subscribe<ColVolUpdatedEvent>(OnColVolUpdated);
        EventAggregator.Subscribe<RedrawAlbumViewEvent>(OnRedrawAlbumView);
        EventAggregator.Subscribe<AlbumCollectionChangedEvent>(OnAlbumCollectionChanged);
        EventAggregator.Subscribe<AlbumCollectionChangedUpdatedIdOnlyEvent>(OnAlbumCollectionChangedUpdatedIdOnly);
        EventAggregator.Subscribe<AlbumCollectionsChangedEvent>(OnAlbumCollectionsChanged);
        EventAggregator.Subscribe<QuickTagEditorChangedEvent>(OnQuickTagEditorChanged);
        EventAggregator.Subscribe<QuickTagEditorResizedEvent>(OnQuickTagEditorResized);
        EventAggregator.Subscribe<QuickTagEditorTemplateChangedEvent>(OnQuickTagEditorTemplateChanged);
        EventAggregator.Subscribe<AlbumViewContextMenuChangedEvent>(OnAlbumViewContextMenuChanged);
        EventAggregator.Subscribe<YearSelectedEvent>(OnYearSelected);
        EventAggregator.Subscribe<AlbumPictureChangedEvent>(OnAlbumPictureChanged);
    }

    /// <summary>
    /// Albums missing from the business cache are ignored; otherwise the redraw goes through
    /// RedrawItemAction, which looks the album up in the current list.
    /// </summary>
    private void OnAlbumPictureChanged(AlbumPictureChangedEvent e) // update view with new Album picture
    {
        var album = AlbumViewBusiness.AlbumFromCache(e.AlbumId);
        if (album == null)
            return;
        _albumVm.RedrawItemAction?.Invoke(e.AlbumId, album.AlbumImage);
    }

    private void OnYearSelected(YearSelectedEvent data)
    {
        // Years of zero or less are ignored. A year that is not in the list sets the selection to
        // null, and setting YearListbox.SelectedItem raises SelectionChanged, which runs
        // UpdateResults.
        if (data.Year <= 0)
            return;
        GeneralAppHelpers.InvokeOnUiThread(() =>
        {
            var match = _vm.Years.FirstOrDefault(x => x.Year == data.Year);
            _vm.SelectedItem = match;
            YearListbox.SelectedItem = match;
            if (match != null)
                YearListbox.ScrollIntoView(match);
        });
    }

    private void OnAlbumViewContextMenuChanged(AlbumViewContextMenuChangedEvent @event)
    {
        RebuildContextMenu();
    }

    private void HideShowFilter()
    {
        // True means advanced filters: the simple toolbar is hidden and FilterPanel is shown.
        var showSimpleFilter = HeliumGlobal.Instance.ShowAdvancedFilters;
        SimpleToolbar.Visibility = showSimpleFilter ? Visibility.Collapsed : Visibility.Visible;
        FilterPanel.Visibility = showSimpleFilter ? Visibility.Visible : Visibility.Collapsed;
    }

    private async void OnTimerTick(object sender, EventArgs e)
    {
        // Stopping first makes each debounce fire once. The refresh runs only if the text differs
        // from the applied filter, so typing back to the same value causes no query.
        _timer.Stop();
        
        if (FilterTextBox.Text != _vm.FilterString)
        {
            _vm.FilterString = FilterTextBox.Text;
            await _vm.RefreshWithFilterAsync();           
        }
    }

    private async void FilterTextBox_TextChanged(object sender, TextChangedEventArgs e)
    {
        // Three or more characters restart the timer, so the filter applies 650 ms after the last
        // keystroke; typing "beat" quickly gives one refresh. Shorter text clears an applied
        // filter at once without waiting for the timer.
        if (FilterTextBox.Text.Length >= 3)
        {
            _timer.Stop();
            _timer.Start();
        }
        else if (_vm.FilterString != string.Empty)
        {
            _vm.FilterString = string.Empty;
            await _vm.RefreshWithFilterAsync();
        }
    }

    public void RebindHard()
    {
        _tracksPage.RebindHard();
    }

    private void OnDragInit(object sender, DragInitializeEventArgs e)
    {
        // Uses the selected album rather than the item under the pointer; with no selection or no
        // tracks, no drag data is set.
        if (_albumVm.SelectedAlbum != null)
        {
            var tracks = AlbumViewBusiness.GetTracksForAlbum(_albumVm.SelectedAlbum.AlbumId);
            if (tracks != null)
                GeneralAppHelpers.OnDragInit(e, tracks.ToList(), _albumVm.SelectedAlbum.AlbumNameWithArtist);
        }
    }

    private static void OnGiveFeedback(object sender, Telerik.Windows.DragDrop.GiveFeedbackEventArgs e)
    {
        GeneralAppHelpers.OnGiveFeedback(e);
    }

    private void BindShortCuts()
    {
        // Existing bindings are cleared first, so calling this again from OnOptionsUpdated does
        // not stack duplicate key bindings.
        AlbumsListBox.InputBindings.Clear();
        var cmds = new Dictionary<AvailableKeyCommands, RelayCommand>
        {
            { AvailableKeyCommands.TagEditor, _albumVm.TagEditorCommand },
            { AvailableKeyCommands.AdvancedTagEditor, _albumVm.AteCommand },
            { AvailableKeyCommands.DefaultTagEditor, _albumVm.DefaultTagEditorCommand },
            { AvailableKeyCommands.PlayNow, _albumVm.PlayCommand },
            { AvailableKeyCommands.QueueNext, _albumVm.EnqueueNextCommand },
            { AvailableKeyCommands.QueueLast, _albumVm.EnqueueLastCommand },
            { AvailableKeyCommands.ChangePicture, _albumVm.ChangeSelectedPictureCommand },
            { AvailableKeyCommands.DownloadPicture, _albumVm.DownloadSelectedAlbumPictureCommand },
        };
        KeyMapper.MapCommandToKeys(AlbumsListBox, cmds);
    }
    /// <summary>
    /// Clears the selection before reloading, then marks the page loaded so the next Loaded skips
    /// its own refresh unless SetNeedsRefresh was called.
    /// </summary>
    public async Task GlobalRefreshAsync()
    {
        _vm.SelectedItem = null;
        await _vm.RefreshAsync();
        _isLoaded = true;
    }
    /// <summary>
    /// Defers the reload to the next Loaded rather than refreshing now.
    /// </summary>
    public void SetNeedsRefresh()
    {
        _needsRefresh = true;
    }
    public async Task RefreshAsync()
    {
        // The selected year number is captured before the reload because the view model replaces
        // the Years items.
        var selectedYear = -1;
        if (_vm.SelectedItem != null)
            selectedYear = _vm.SelectedItem.Year;
        await _vm.RefreshAsync();

        
        GeneralAppHelpers.InvokeOnUiThread(() =>
        {
            // The year is reselected by number from the new list; if it is gone, the selection
            // becomes null. Setting SelectedItem raises SelectionChanged, which reruns
            // UpdateResults.
            if (selectedYear > 0)
            {
                var item = _vm.Years.FirstOrDefault(x => x.Year == selectedYear);
                YearListbox.SelectedItem = item;
            }
            else
                SearchGrid.Visibility = Visibility.Collapsed;
        });
        
        
        
        _needsRefresh = false;
    }
    public string SelectFile(string defaultPath)
    {
        return SelectPictureFileHelper.SelectFile(defaultPath);
    }

    /// <summary>
    /// Shows the results grid and tabs only when they are hidden.
    /// </summary>
    private void EnsureResultsPage()
    {
        if (SearchGrid.Visibility != Visibility.Visible)
        {
            SearchGrid.Visibility = Visibility.Visible;
            SearchTabs.Visibility = Visibility.Visible;
        }
    }

    private async void YearPage_OnLoaded(object sender, RoutedEventArgs e)
    {
        // Removing the handler before adding it keeps a repeated Loaded from attaching OnTimerTick
        // twice.
        _timer.Tick -= OnTimerTick;
        _timer.Tick += OnTimerTick;
        // Refreshes on the first load or after SetNeedsRefresh; the tracks page filter is adjusted
        // before the year list reloads.
        if (!_isLoaded || _needsRefresh)
        {
            _isLoaded = true;
            await _tracksPage.AdjustFilterForTrackViewsAsync();
            await RefreshAsync();
        }

        GlobalViewStates.ActiveViewType = ViewTypes.Years;
        GeneralAppHelpers.GetMainWindow.EnableNavigationButtons(true);
        YearListbox.Focus();

        // LoadYear is applied after any refresh so the Years list is populated, and it is consumed
        // once.
        if (LoadYear > 0)
        {
            var start = _vm.Years.FirstOrDefault(x => x.Year == LoadYear);
            _vm.SelectedItem = start;
            YearListbox.SelectedItem = start;
            LoadYear = -1;
        }
    }

    /// <summary>
    /// Hides the base member. It writes the active tab, as an int, into SubPage of the top
    /// navigation entry and stores it back with Poke; with an empty stack it does nothing.
    /// </summary>
    private new void UpdateHistoryWithActiveTab()
    {
        var nav = NavigationStack.Peek;
        if (nav != null)
        {
            nav.SubPage = (int)_vm.ActiveView;
            NavigationStack.Poke(nav);
        }
    }

    /// <summary>
    /// Each Show method sets all four tab buttons and all content roots so exactly one root is
    /// visible; InsightsView is collapsed by all four.
    /// </summary>
    private void ShowAlbums()
    {
        AlbumsButton.IsSelected = true;
        TracksButton.IsSelected = false;
        InsightTabButton.IsSelected = false;
        ConnectionsButton.IsSelected = false;
        AlbumsRoot.Visibility = Visibility.Visible;
        MainContentPresenter.Visibility = Visibility.Collapsed;
        InsightsView.Visibility = Visibility.Collapsed;
        InsightRoot.Visibility = Visibility.Collapsed;
        ConnectionsRoot.Visibility = Visibility.Collapsed;
        this._vm.ActiveView = YearView.Albums;
        UpdateHistoryWithActiveTab();
        GeneralAppHelpers.GetMainWindow.UpdateStatusBar("");
    }

    private void ShowTracks()
    {
        AlbumsButton.IsSelected = false;
        TracksButton.IsSelected = true;
        InsightTabButton.IsSelected = false;
        ConnectionsButton.IsSelected = false;
        AlbumsRoot.Visibility = Visibility.Collapsed;
        MainContentPresenter.Visibility = Visibility.Visible;
        InsightsView.Visibility = Visibility.Collapsed;
        InsightRoot.Visibility = Visibility.Collapsed;
        ConnectionsRoot.Visibility = Visibility.Collapsed;
        _vm.ActiveView = YearView.Tracks;
        UpdateHistoryWithActiveTab();
        GeneralAppHelpers.GetMainWindow.UpdateStatusBar("");
    }

    /// <summary>
    /// Without a selected year this returns before touching any tab state, so the previous tab
    /// stays visible.
    /// </summary>
    private async Task ShowYearInsightAsync()
    {
        var year = _vm.SelectedItem;
        if (year == null) return;

        AlbumsButton.IsSelected = false;
        TracksButton.IsSelected = false;
        InsightTabButton.IsSelected = true;
        ConnectionsButton.IsSelected = false;
        AlbumsRoot.Visibility = Visibility.Collapsed;
        MainContentPresenter.Visibility = Visibility.Collapsed;
        InsightsView.Visibility = Visibility.Collapsed;
        InsightRoot.Visibility = Visibility.Visible;
        ConnectionsRoot.Visibility = Visibility.Collapsed;
        _vm.ActiveView = YearView.Insight;
        UpdateHistoryWithActiveTab();
        GeneralAppHelpers.GetMainWindow.UpdateStatusBar("");

        YearInsightControl.DataContext = _vm;
        await _vm.LoadYearInsightAsync(year.Year);
    }

    /// <summary>
    /// Loads the connections for the selected year, then pushes the graph into the diagram and side
    /// panel.
    /// </summary>
    private async Task ShowYearConnectionsAsync()
    {
        var year = _vm.SelectedItem;
        if (year == null) return;

        AlbumsButton.IsSelected = false;
        TracksButton.IsSelected = false;
        InsightTabButton.IsSelected = false;
        ConnectionsButton.IsSelected = true;
        AlbumsRoot.Visibility = Visibility.Collapsed;
        MainContentPresenter.Visibility = Visibility.Collapsed;
        InsightsView.Visibility = Visibility.Collapsed;
        InsightRoot.Visibility = Visibility.Collapsed;
        ConnectionsRoot.Visibility = Visibility.Visible;
        _vm.ActiveView = YearView.Connections;
        UpdateHistoryWithActiveTab();
        GeneralAppHelpers.GetMainWindow.UpdateStatusBar("");

        await _vm.LoadYearConnectionsAsync(year.Year);

        var graph = _vm.ConnectionsGraph;
        ConnectionsDiagram.SetData(graph);
        ConnectionsSidePanel.SetData(graph.CenterYear, graph.Groups);
        // Handlers are assigned rather than added, so repeated visits do not stack click
        // callbacks.
        ConnectionsDiagram.OnNodeClicked = item => NavigateToConnection(item);
        ConnectionsSidePanel.OnItemClicked = item => NavigateToConnection(item);
    }

    /// <summary>
    /// Artist, genre and label connections open their own views; any other connection type does
    /// nothing.
    /// </summary>
    private static void NavigateToConnection(YearConnectionItem item)
    {
        var mw = GeneralAppHelpers.GetMainWindow;
        switch (item.ConnectionType)
        {
            case YearConnectionType.Artist:
                mw.ShowArtistDetails(item.ArtistId);
                break;
            case YearConnectionType.Genre:
                mw.ShowGenresView(item.DisplayName);
                break;
            case YearConnectionType.Label:
                mw.ShowLabelDetails(item.LabelId);
                break;
        }
    }

    private void InsightsButton_OnChecked(object sender, RoutedEventArgs e)
    {
        // The radio button is unchecked at once so it behaves like a push button that opens the
        // global year insights view.
        var btn = sender as RadRadioButton;
        if (btn != null)
            btn.IsChecked = false;
        GeneralAppHelpers.GetMainWindow.ShowYearInsightsView();
    }

    /// <summary>
    /// Loads and shows results for the selected year. While a run is busy, new calls only set
    /// _resultsPending, and the finally block reruns once with the latest selection. For example,
    /// picking 1990, then 1991 and 1992 during the load gives one more run, for 1992.
    /// </summary>
    private async Task UpdateResults()
    {
        if (_vm.IsBusy) { _resultsPending = true; return; }

        // The tab is captured before loading so it can be restored after the new year's data
        // arrives.
        var currentView = _vm.ActiveView;

        // With no year selected, the results area is hidden.
        if (_vm.SelectedItem == null)
        {
            SearchGrid.Visibility = Visibility.Collapsed;
            SearchTabs.Visibility = Visibility.Collapsed;
            return;
        }

        _vm.IsBusy = true;
        var selectedYear = _vm.SelectedItem.Year;
        try
        {
        await _vm.SelectItem();
        await _albumVm.GetAlbumsFromYear(selectedYear);

        var hasAlbums = _albumVm.Albums.Count > 0;
        var hasTracks = _vm.Tracks.Count > 0;

        // A year with neither albums nor tracks hides the results area; the finally block still
        // resets IsBusy and replays pending work.
        if (!hasAlbums && !hasTracks)
        {
            SearchGrid.Visibility = Visibility.Collapsed;
            SearchTabs.Visibility = Visibility.Collapsed;
            _vm.IsBusy = false;
            return;
        }

        AlbumsListBox.SetItemSource(_albumVm.Albums);
        _tracksPage.UpdateItemSource(_vm.Tracks);

        // Restore the user's tab if it's valid; otherwise fall back to a default.
        var keepCurrent =
            (currentView == YearView.Albums && _albumVm.Albums.Count > 0) ||
            (currentView == YearView.Tracks && _vm.Tracks.Count > 0) ||
            currentView == YearView.Insight ||
            currentView == YearView.Connections;

        // Fallback prefers albums; for example, on the Tracks tab with a new year of 0 tracks and
        // 5 albums, the page switches to Albums.
        if (!keepCurrent)
        {
            if (hasAlbums)
                ShowAlbums();
            else
                ShowTracks();
        }
        else if (currentView == YearView.Insight)
        {
            // Year changed while on insight tab — reload with the new year
            _vm.InvalidateYearInsightCache();
            _ = ShowYearInsightAsync();
        }
        else if (currentView == YearView.Connections)
        {
            // Year changed while on connections tab — reload with the new year
            _ = ShowYearConnectionsAsync();
        }

        // Tab buttons for an empty kind are hidden.
        AlbumsButton.Visibility = hasAlbums ? Visibility.Visible : Visibility.Collapsed;
        TracksButton.Visibility = hasTracks ? Visibility.Visible : Visibility.Collapsed;

        EnsureResultsPage();
        _vm.IsBusy = false;
        }
        finally
        {
            _vm.IsBusy = false;
            if (_resultsPending)
            {
                _resultsPending = false;
                await UpdateResults();
            }
        }
    }

    private async void YearListbox_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        try
        {
            // Errors from the selection handler are logged as warnings, because an async void
            // handler has no caller to report to.
            _vm.SelectedItem = (HeliumYear)YearListbox.SelectedItem;
            await UpdateResults();
        }
        catch (Exception ex)
        {
            Log.Warning("Error in YearListbox_OnSelectionChanged: "+ex.Message);
        }
    }

    /// <summary>
    /// Only the tracks tab supplies a selected file; other tabs return an empty string.
    /// </summary>
    public string SelectedFile
    {
        get
        {
            if (_vm.ActiveView != YearView.Tracks)
                return string.Empty;
            return _tracksPage.SelectedFile;
        }
    }

    /// <summary>
    /// The count comes from the visible tab; Insight and Connections report 0.
    /// </summary>
    public async Task<int> SelectedFilesCountAsync()
    {
        return _vm.ActiveView switch
        {
            YearView.Albums => (await _albumVm.SelectedFilesAsync()).Files.Count,
            YearView.Tracks => await _tracksPage.SelectedFilesCountAsync(),
            _ => 0
        };
    }

    public void SyncSongPositionBar()
    {
        if (_vm.ActiveView == YearView.Tracks)
            _tracksPage.TracksControl.RefreshGridViewItems();
    }

    /// <summary>
    /// On the album tab there are files when an album is selected or any album is ticked; the
    /// result is computed synchronously and wrapped in a completed task.
    /// </summary>
    public Task<bool> ViewHasFilesAsync()
    {
        var hasFiles = _vm.ActiveView switch
        {
            YearView.Albums => _albumVm.SelectedAlbum != null || _albumVm.Albums.Any(x => x.IsSelected),
            YearView.Tracks => _tracksPage.TracksControl.HasItems,
            _ => false
        };
        return Task.FromResult(hasFiles);
    }

    public async Task SelectAllFilesIfNoneSelectedAsync()
    {
        if (_vm.ActiveView == YearView.Tracks)
            await _tracksPage.SelectAllFilesIfNoneSelectedAsync();
    }

    public void ToggleMultiselect()
    {
        if (_vm.ActiveView == YearView.Albums)
            _albumVm.ToggleMultiselectCommand.Execute(null);
    }

    public async Task<IMFileList> SelectedFilesAsync()
    {
        return _vm.ActiveView switch
        {
            YearView.Albums => await _albumVm.SelectedFilesAsync(),
            YearView.Tracks => await _tracksPage.SelectedFilesAsync(),
            _ => new IMFileList()
        };
    }

    private void LSB_OnSizeChanged(object sender, SizeChangedEventArgs e)
    {
        // Persists the sidebar width as an int; the constructor reads it back on the next
        // creation.
        HeliumGlobal.Instance.YearsLeftSidebarWidth = (int)LSB.Width.Value;
    }

    /// <summary>
    /// Returns null on the Insight and Connections tabs.
    /// </summary>
    public IEnumerable<INeonTrack> SelectedNeonTracks
    {
        get
        {
            return _vm.ActiveView switch
            {
                YearView.Albums => _albumVm.SelectedNeonTracks,
                YearView.Tracks => _tracksPage.SelectedNeonTracks,
                _ => null
            };
        }
    }
    /// <summary>
    /// Returns every listed album, not only the selected ones; SelectedNeonArtists is always an
    /// empty list.
    /// </summary>
    public IEnumerable<INeonAlbum> SelectedNeonAlbums => _albumVm.Albums;
    public IEnumerable<INeonArtist> SelectedNeonArtists => new List<HeliumArtist>();
    public INeonAlbum? SelectedAlbum => _albumVm.SelectedAlbum;
    /// <summary>
    /// Null outside the Albums and Tracks tabs.
    /// </summary>
    public RelayCommand ActiveSetReleaseTypeCommand
    {
        get
        {
            return _vm.ActiveView switch
            {
                YearView.Albums => _albumVm.SetReleaseTypeCommand,
                YearView.Tracks => _tracksPage.ActiveSetReleaseTypeCommand,
                _ => null
            };
        }
    }
    public IMFileList AllFilesInView =>
        _vm.ActiveView switch
        {
            YearView.Albums => _albumVm.AllFilesInView,
            YearView.Tracks => _tracksPage.AllFilesInView,
            _ => new IMFileList()
        };

    public void InvokeSelectColumns()
    {
        _tracksPage.InvokeSelectColumns();
    }
    public void ToggleQuickTagEditor(bool change=true)
    {
        _tracksPage.ToggleQuickTagEditor(change);
    }
    /// <summary>
    /// On the album tab the list box is made a focus scope before it takes focus; other tabs apart
    /// from Tracks are left alone.
    /// </summary>
    public void SetFocusToListView()
    {
        Log.Info("YearsPageUserControl: SetFocusToListView");
        switch (_vm.ActiveView)
        {
            case YearView.Albums:
                FocusManager.SetIsFocusScope(AlbumsListBox, true);
                AlbumsListBox.Focus();
                break;
            case YearView.Tracks:
                _tracksPage.SetFocusToListView();
                break;
        }
    }
    /// <summary>
    /// Runs only while the Albums tab button is selected, using the album id held by _vm.
    /// </summary>
    public void ChangePicture()
    {
        if (AlbumsButton.IsSelected)
            _albumVm.ChangePictureCommand.Execute(_vm.SelectedAlbumId);
    }
    public void DownloadPicture()
    {
        if (AlbumsButton.IsSelected)
            _albumVm.DownloadAlbumPictureCommand.Execute(_vm.SelectedAlbumId);
    }
    public RelayCommand ActiveExecScriptCommand
    {
        get
        {
            return _vm.ActiveView switch
            {
                YearView.Albums => _albumVm.ExecScriptCommand,
                YearView.Tracks => _tracksPage.ActiveExecScriptCommand,
                _ => null
            };
        }
    }

    /// <summary>
    /// With multiselect on and some albums ticked, only the ticked ones are returned; otherwise all
    /// listed albums are. For example, of 10 albums with 2 ticked, multiselect gives 2 and single
    /// select gives 10.
    /// </summary>
    public async Task<IEnumerable<HeliumAlbum>> SelectedAlbumsAsync()
    {
        return HeliumGlobal.Instance.MultiSelectAlbums
            ? _albumVm.Albums.Count(x => x.IsSelected) <= 0
                ? _albumVm.Albums
                : _albumVm.Albums.Where(x => x.IsSelected)
            : await Task.FromResult(_albumVm.Albums);
    }

    /// <summary>
    /// Collects the distinct artists on the tracks of the selected albums, in order of first
    /// appearance.
    /// </summary>
    public async Task<IEnumerable<HeliumArtist>> SelectedArtistsAsync()
    {
        var selectedAlbums = await SelectedAlbumsAsync();

        var list = new List<HeliumArtist>();
        var seen = new HashSet<int>();

        foreach (var album in selectedAlbums)
        {
            // Pull tracks for this album from the track cache.
            var tracks = HeliumTracksCache.Data.Values
                .Where(x => x.AlbumId == album.AlbumId)
                .ToList();

            foreach (var track in tracks)
            {
                if (track.Artists == null) continue;

                foreach (var a in track.Artists)
                {
                    // Artist ids already seen are skipped; two albums sharing artist 7 add it
                    // once.
                    if (!seen.Add(a.ArtistId)) continue;

                    // The artist cache result is added as returned.
                    var full = HeliumArtistCache.GetById(a.ArtistId);

                    list.Add(full);
                }
            }
        }

        return list;
    }

    public string StatusbarText
    {
        get
        {
            // Album tab shows an album count, tracks tab shows its own text, and other tabs show
            // nothing.
            if (AlbumsButton.IsSelected) return GeneralAppHelpers.GenericAlbumStatus(_albumVm.Albums.Count);
            return TracksButton.IsSelected ? _tracksPage.GenericStatusbarText : string.Empty;
        }
    }

    public void UnloadContent()
    {
        _tracksPage.UnloadContent();
    }
    private void ApplyFilter_OnClick(object sender, RoutedEventArgs e)
    {
        FilterControl.ApplyFilter();
    }

    private void ResetFilter_OnClick(object sender, RoutedEventArgs e)
    {
        FilterControl.ResetFilter();
    }

    private async void MenuClickHandler(object sender, RadRoutedEventArgs e)
    {
        // Maps the menu item's Tag index to an album command; indexes 6 and 24 map to null and 23
        // is absent.
        var cmds = new Dictionary<int, RelayCommand>
        {
            { 0, _albumVm.EnqueueNextCommand },
            { 1, _albumVm.EnqueueLastCommand },
            { 2, _albumVm.DefaultTagEditorCommand },
            { 3, _albumVm.ChangePictureCommand },
            { 4, _albumVm.ViewOriginalCommand },
            { 5, _albumVm.DeleteCommand },
            { 6, null },
            { 7, _albumVm.AddToPlaylistCommand },
            { 8, _albumVm.DownloadAlbumPictureCommand },
            { 9, _albumVm.BrowseFolderInMeCommand },
            { 10, _albumVm.ClearPictureCommand },
            { 11, _albumVm.RenameAlbumCommand },
            { 12, _albumVm.SaveAlbumPictureToTagsCommand },
            { 13, _albumVm.NewCollectionCommand },            
            { 14, _albumVm.EditReviewCommand },
            { 15, _albumVm.ToggleMultiselectCommand },
            { 16, _albumVm.SelectAllCommand },
            { 17, _albumVm.SelectNoneCommand },
            { 18, _albumVm.LoadAlbumPictureFromTagsCommand },
            { 19, _albumVm.AssignAlbumToVolumeCommand },
            { 20, _albumVm.ResetAlbumVolumeCommand },
            { 21, _albumVm.FileSyncCommand },
            { 22, _albumVm.ExecScriptCommand },
            { 24, null },
        };
        // Without a selected album the click is ignored.
        if (_vm.SelectedAlbum == null)
            return;
        var albumId = _vm.SelectedAlbum.AlbumId;
        

        await GeneralAppHelpers.HandleAlbumMenu(((RadMenuItem)sender).Tag, albumId, cmds);
    }

    /// <summary>
    /// Nothing to undo on this page.
    /// </summary>
    public void UndoChanges() { }

    #region EVENTHANDLING

    /// <summary>
    /// The BPM change is forwarded to the tracks page by detail id.
    /// </summary>
    private void OnBpmUpdated(BpmUpdatedEvent data)
    {
        _tracksPage.UpdateBpmForTrack(data.DetailId);
    }
    private void OnAdvancedFilterToggled(AdvancedFilterToggledEvent data)
    {
        HideShowFilter();
    }
    /// <summary>
    /// After a drop completes, the tracks page is rebound.
    /// </summary>
    void OnDropOperationCompleted(DropOperationCompletedEvent data)
    {
        _tracksPage.Rebind(true, true);
    }

    /// <summary>
    /// Reapplies options to the tracks page, rebinds shortcuts, recomputes the current year's
    /// results and updates filter visibility.
    /// </summary>
    async Task OnOptionsUpdated(OptionsUpdatedEvent data)
    {
        _tracksPage.UpdateOptions();
        BindShortCuts();
        await UpdateResults();
        HideShowFilter();
    }
    void OnColVolUpdated(ColVolUpdatedEvent data)
    {
        FilterControl.RefreshCollections();
    }
    void OnRedrawAlbumView(RedrawAlbumViewEvent data)
    {
        AlbumsListBox.RefreshItems();
    }

    /// <summary>
    /// Routed to whichever tab is visible; on the album tab the list is redrawn only if the album
    /// is currently listed.
    /// </summary>
    private void OnAlbumCollectionChanged(AlbumCollectionChangedEvent data)
    {
        if (AlbumsButton.IsSelected)
        {
            var album = _albumVm.Albums.FirstOrDefault(x => x.AlbumId == data.AlbumId);
            if (album != null)
            {
                album.AlbumId = album.AlbumId;
                AlbumsListBox.RefreshItems();
            }
        }
        else if (TracksButton.IsSelected)
        {
            _tracksPage.AlbumCollectionChanged(data.AlbumId);
        }
    }

    /// <summary>
    /// Same routing as OnAlbumCollectionChanged, but the album tab does not redraw the list.
    /// </summary>
    private void OnAlbumCollectionChangedUpdatedIdOnly(AlbumCollectionChangedUpdatedIdOnlyEvent data)
    {
        if (AlbumsButton.IsSelected)
        {
            var album = _albumVm.Albums.FirstOrDefault(x => x.AlbumId == data.AlbumId);
            if (album != null)
                album.AlbumId = album.AlbumId;
        }
        else if (TracksButton.IsSelected)
            _tracksPage.AlbumCollectionChangedUpdateIdOnly(data.AlbumId);
    }
    private void OnAlbumCollectionsChanged(AlbumCollectionsChangedEvent data)
    {
        if (AlbumsButton.IsSelected)
            AlbumsListBox.RefreshItems();
        else if (TracksButton.IsSelected)
            _tracksPage.AlbumsRoot.AlbumCollectionsChanged();
    }
    /// <summary>
    /// Acts only while a view other than Years is active, calling the toggle with change set to
    /// false.
    /// </summary>
    private void OnQuickTagEditorChanged(QuickTagEditorChangedEvent data)
    {
        if (GlobalViewStates.ActiveViewType != ViewTypes.Years)
            ToggleQuickTagEditor(false);
    }

    private void OnQuickTagEditorResized(QuickTagEditorResizedEvent data)
    {
        // Copies the global quick tag editor width into the tracks page column only while a view
        // other than Years is active.
        if (GlobalViewStates.ActiveViewType != ViewTypes.Years)
            _tracksPage.QtColumnDef.Width = new GridLength(HeliumGlobal.Instance.MyComputerQtWidth);
    }

    private void OnQuickTagEditorTemplateChanged(QuickTagEditorTemplateChangedEvent data)
    {
        _tracksPage.QuickTagUserControl.Populate();
    }

    #endregion
}
