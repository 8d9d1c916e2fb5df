/*
 * Shows search results on three tabs (artists, albums and tracks), filled either from a simple
 * search term or from an advanced query. Both search paths load the artist and album view models
 * and push tracks into an embedded tracks page. They then pick a tab, reveal the results grid and
 * hide the buttons of empty tabs. _searchViewState keeps the last term, tab and mode, so that
 * OnFilesTagged can re-run the same search after tagging and land on the stored tab. Aggregator
 * events subscribed in SubscribeToEvents go to the album list or the tracks page depending on the
 * selected tab. The interface members answer selection and command queries by switching on
 * _vm.ActiveView.
 */
using System.Windows;
using System.Windows.Input;
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Interfaces.Models;
using Helium.Abstractions.Types;
using Helium.App.Classes;
using Helium.App.Features.ContextMenuDesigner;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Commands;
using Helium.App.Infrastructure.Events;
using Helium.App.Infrastructure.Interfaces;
using Helium.App.Models;
using Helium.App.Models.Helpers;
using Helium.App.Models.Types;
using Helium.App.UserControls;
using Helium.App.ViewModels;
using Helium.Business.Interfaces;
using Telerik.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.DragDrop;
using static Helium.App.Infrastructure.Bootstrapper.ServiceLocator;
using ContextMenuTypes = Helium.App.Features.ContextMenuDesigner.ContextMenuTypes;
using GiveFeedbackEventArgs = Telerik.Windows.DragDrop.GiveFeedbackEventArgs;
using Helium.Models;


namespace Helium.App.UserControls.Views;

/// <summary>
/// Interaction logic for SearchResultsUserControl.xaml
/// </summary>
public partial class SearchResultsUserControl : ISelectFile, IActiveView, IActiveVm, IStatusbar, IContentUnloader,
    IEventAwareControl
{
    #region Intf Injections

    /// <summary>
    /// Each read of these properties goes through the static service locator; none of the services
    /// is held in a field here.
    /// </summary>
    private static IEventAggregator EventAggregator => Instance.EventAggregator;
    private static IAlbumViewBusiness AlbumViewBusiness => Instance.AlbumViewBusiness;
    private static ITrackViewBusiness TrackViewBusiness => Instance.TrackViewBusiness;
    private static ISimpleSearchService SimpleSearchService => Instance.Resolve<ISimpleSearchService>();
    private static INavigationStack NavigationStack => Instance.Resolve<INavigationStack>();
    private static IImLog Log => Instance.Log;

    #endregion

    #region Search View State

    /// <summary>
    /// Created once per control; the constructor strips its filter bar and apply button and places
    /// it inside TracksContentPresenter.
    /// </summary>
    private readonly TracksPageUserControl _tracksPage = new("SearchResultsPage");
    private readonly SearchResultsVm _vm = new();

    /// <summary>
    /// Tracks the state of the search view to support tab restoration,
    /// re-running searches after file changes, and mode tracking.
    /// </summary>
    internal struct SearchViewState
    {
        /// <summary>
        /// The last simple term or advanced query; OnFilesTagged re-runs it.
        /// </summary>
        public string SearchTerm { get; set; }
        /// <summary>
        /// Set by every Show* method and by ShowSearchResults; Undefined means no tab is stored,
        /// which makes RestoreTabStored fall back to the first non-empty tab.
        /// </summary>
        public SearchResultView ActiveTab { get; set; }
        /// <summary>
        /// Read only by RestoreTabs, which is called from the advanced search path;
        /// ShowSearchResults decides from ActiveTab instead.
        /// </summary>
        public bool RestoreMode { get; set; }
        /// <summary>
        /// Chooses which search OnFilesTagged repeats: true after InternalPerformAdvancedSearch,
        /// false after ShowSearchResults.
        /// </summary>
        public bool AdvancedMode { get; set; }
    }

    /// <summary>
    /// Held in a field rather than a property, so statements such as _searchViewState.ActiveTab =
    /// ... change the stored struct itself instead of a temporary copy.
    /// </summary>
    private SearchViewState _searchViewState = new()
    {
        ActiveTab = SearchResultView.Undefined,
        SearchTerm = string.Empty,
        RestoreMode = false,
        AdvancedMode = false
    };

    #endregion

    #region Constructors

    /// <summary>
    /// InitializeComponent must run before anything else because every named element used below
    /// comes from the XAML. The view models must exist before RebuildContextMenu and BindShortCuts,
    /// which read their commands.
    /// </summary>
    public SearchResultsUserControl()
    {
        InitializeComponent();
        DataContext = _vm;

        _artistVm = new ArtistViewVm();
        // Refreshes whichever artist is currently selected in the list box with the new image
        // path, so it relies on the change coming from that selected artist.
        _artistVm.UpdateItemSourceAction += newImagePath =>
        {
            ArtistsListBox.RefreshItem(ArtistsListBox.SelectedArtist()!, newImagePath);
        };
        ArtistRoot.DataContext = _artistVm;
        // Passes this control as the second argument, so the view model can reach the interfaces
        // it implements, such as ISelectFile.
        _artistVm.BindInterfaces(null, this);

        _albumVm = new AlbumViewModel();
        // Finds the changed album by id in the current results before refreshing its tile;
        // OnAlbumPictureChanged also reaches this callback.
        _albumVm.RedrawItemAction += (id, newImagePath) =>
        {
            var album = _albumVm.Albums.FirstOrDefault(x => x.AlbumId == id);
            AlbumsListBox.RefreshItem(album!, newImagePath);
        };
        _albumVm.RedrawParentAction += _ =>
        {
            AlbumsListBox.RefreshItems();
        };
        AlbumsRoot.DataContext = _albumVm;
        _albumVm.BindInterfaces(null, this);

        // The tracks page is embedded here without its own filter bar or apply button. As a handed
        // list (not the library's Tracks type) and marked as having a simple filter, it shows the
        // results pushed in through UpdateItemSource as they are.
        _tracksPage.NoViewChangeEvent = true;
        _tracksPage.TracklistType = TracklistType.MusicExplorer;
        _tracksPage.FilterControl.Visibility = Visibility.Collapsed;
        _tracksPage.ViewHasSimpleFilter = true;
        _tracksPage.ApplyButton.Visibility = Visibility.Collapsed;
        _tracksPage.SetHasFilter(true);
        // Selecting an album copies it into both view models. The GetBy callbacks serve type-ahead
        // lookups by name prefix.
        TracksContentPresenter.Content = _tracksPage;
        AlbumsListBox.AlbumSelectedAction += OnAlbumSelectedAction;
        AlbumsListBox.GetAlbumByExpression += OnGetAlbumByExpression;
        RebuildContextMenu();

        ArtistsListBox.ArtistSelectedAction += OnArtistSelectedAction;
        ArtistsListBox.GetArtistByExpression += OnGetArtistByExpression;
        ArtistsListBox.BuildArtistsMenuAction += OnBuildArtistsMenuAction;

        // Each tab button goes through the matching Show* method, which also updates the
        // navigation history and the stored tab.
        ArtistsButton.OnSelected += (_, _) => { ShowArtists(); };
        AlbumsButton.OnSelected += (_, _) => { ShowAlbums(); };
        TracksButton.OnSelected += (_, _) => { ShowTracks(); };

        AlbumsListBox.ApplyTemplates();
        ArtistsListBox.ApplyTemplates();
        _albumVm.SetFocusToListBoxAction += () => { AlbumsListBox.SetFocusToListbox(); };
        _artistVm.SetFocusToListBoxAction += () => { ArtistsListBox.SetFocusToListbox(); };
        BindShortCuts();
        // Dragging from the album list carries the selected album's tracks; see OnDragInit.
        DragDropManager.AddDragInitializeHandler(AlbumsListBox, OnDragInit);
        DragDropManager.AddGiveFeedbackHandler(AlbumsListBox, OnGiveFeedback);
    }

    #endregion

    #region Context Menu and Menu Builder Actions

    /// <summary>
    /// Builds the album menu from the album context-menu file and attaches it to the inner list. It
    /// is built with album id -1 because no album is known yet; AlbumMenuOpeningAction stamps the
    /// real id each time the menu opens. It runs once from the constructor and again on
    /// AlbumViewContextMenuChangedEvent.
    /// </summary>
    private void RebuildContextMenu()
    {
        var listBoxMenu = ContextMenuBuilder.Build(
            TalrofenHelpers.AlbumContextMenuFile,
            _albumVm.ContextMenuHandlerCommand,
            Features.ContextMenuDesigner.ContextMenuTypes.AlbumView,
            AlbumMenuOpeningAction,
            closingAction: null,
            albumId: -1);
        RadContextMenu.SetContextMenu(AlbumsListBox.AlbumsListBox, listBoxMenu);
    }

    private void OnBuildArtistsMenuAction(HeliumArtist artist, RadContextMenu menu)
    {
        // Every item in the built menu routes its click to ArtistRadMenuItem_OnClick, which
        // dispatches on the item's Tag.
        MenuBuilder.BuildArtistsMenu(menu, ArtistRadMenuItem_OnClick, true, true);
    }

    private HeliumArtist OnGetArtistByExpression(string expression)
    {
        // Type-ahead lookup: returns the first artist in collection order whose name starts with
        // the typed text, ignoring case under the current culture, or null when none matches.
        return _artistVm.Artists.FirstOrDefault(x => x.ArtistName.StartsWith(expression,
            StringComparison.CurrentCultureIgnoreCase));
    }

    private void OnArtistSelectedAction(HeliumArtist artist)
    {
    }

    /// <summary>
    /// Sets up the album context menu based on the currently selected album before it opens.
    /// </summary>
    private void AlbumMenuOpeningAction(RadContextMenu menu)
    {
        // Reads the selection from the list box as the menu opens, so the enabled items and the
        // stamped id match the album that was right-clicked. Both view models are updated so that
        // the menu commands act on it.
        _vm.SelectedAlbum = AlbumsListBox.SelectedItem();
        _albumVm.SelectedAlbum = _vm.SelectedAlbum;
        ContextMenuBuilder.EnableAlbumItems(menu, _albumVm.ContextMenuHandlerCommand,
            _vm.SelectedAlbumId, false, false);

        menu.StampAlbumId(_vm.SelectedAlbumId);
    }

    /// <summary>
    /// Same prefix rule as the artist lookup: the first album in list order whose name starts with
    /// the expression, or null.
    /// </summary>
    private HeliumAlbum OnGetAlbumByExpression(string expression)
    {
        return _albumVm.Albums.FirstOrDefault(x => x.AlbumName.StartsWith(expression,
            StringComparison.CurrentCultureIgnoreCase));
    }

    private void OnAlbumSelectedAction(HeliumAlbum album)
    {
        _vm.SelectedAlbum = album;
        _albumVm.SelectedAlbum = album;
    }

    #endregion

    #region Intf Impl

    /// <summary>
    /// Nothing in this control reacts to aggregator events until this is called. Tagging and search
    /// requests use async subscriptions because their handlers await whole searches. The call is
    /// passed on so the embedded tracks page registers its own handlers.
    /// </summary>
    public void SubscribeToEvents()
    {
        EventAggregator.Subscribe<BpmUpdatedEvent>(OnBpmUpdated);
        EventAggregator.Subscribe<DropOperationCompletedEvent>(OnDropOperationCompleted);
        EventAggregator.Subscribe<OptionsUpdatedEvent>(OnOptionsUpdated);
        EventAggregator.Subscribe<RedrawAlbumViewEvent>(OnRedrawAlbumView);
        EventAggregator.SubscribeAsync<FilesTaggedEvent>(OnFilesTagged);
        EventAggregator.Subscribe<AlbumCollectionChangedEvent>(OnAlbumCollectionChanged);

        EventAggregator.Subscribe<AlbumCollectionChangedUpdatedIdOnlyEvent>(OnAlbumCollectionChangedUpdatedIdOnly);

        EventAggregator.Subscribe<AlbumCollectionsChangedEvent>(OnAlbumCollectionsChanged);

        EventAggregator.Subscribe<QuickTagEditorChangedEvent>(OnQuickTagEditorChanged);
        EventAggregator.Subscribe<QuickTagEditorResizedEvent>(OnQuickTagEditorResized);
        EventAggregator.Subscribe<QuickTagEditorTemplateChangedEvent>(OnQuickTagEditorTemplateChanged);

        EventAggregator.SubscribeAsync<ShowSearchResultsEvent>(OnShowSearchResults);
        EventAggregator.SubscribeAsync<ShowSearchResultsAdvancedEvent>(OnShowSearchResultsAdvanced);

        EventAggregator.Subscribe<AlbumViewContextMenuChangedEvent>(OnAlbumViewContextMenuChanged);
        EventAggregator.Subscribe<AlbumPictureChangedEvent>(OnAlbumPictureChanged);
        _tracksPage.SubscribeToEvents();
    }

    private void OnAlbumViewContextMenuChanged(AlbumViewContextMenuChangedEvent @event)
    {
        RebuildContextMenu();
    }

    /// <summary>
    /// Redraws the album item whose picture has changed.
    /// </summary>
    private void OnAlbumPictureChanged(AlbumPictureChangedEvent e)
    {
        // Skips albums not found in the cache; otherwise it reuses the constructor's
        // RedrawItemAction, which looks the id up among the current results.
        var album = AlbumViewBusiness.AlbumFromCache(e.AlbumId);
        if (album is null) return;
        _albumVm.RedrawItemAction?.Invoke(e.AlbumId, album.AlbumImage);
    }

    private void OnDragInit(object? sender, DragInitializeEventArgs e)
    {
        // With no selected album, or no track list for it, the handler returns without filling the
        // drag arguments. Otherwise the payload is the album's tracks, labelled with its name and
        // artist.
        if (_vm.SelectedAlbum is null) return;
        var tracks = AlbumViewBusiness.GetTracksForAlbum(_vm.SelectedAlbum.AlbumId);
        if (tracks is null) return;
        GeneralAppHelpers.OnDragInit(e, tracks.ToList(), _vm.SelectedAlbum.AlbumNameWithArtist);
    }

    private static void OnGiveFeedback(object? sender, GiveFeedbackEventArgs e)
    {
        GeneralAppHelpers.OnGiveFeedback(e);
    }

    /// <summary>
    /// Clears the existing input bindings first, so that a repeat call from OnOptionsUpdated
    /// replaces the bindings instead of stacking them. KeyMapper decides which keys trigger each
    /// logical command.
    /// </summary>
    private void BindShortCuts()
    {
        // Show Albums
        AlbumsListBox.InputBindings.Clear();
        var albumsCommandDictionary = new Dictionary<AvailableKeyCommands, RelayCommand>
        {
            { AvailableKeyCommands.TagEditor, _albumVm.TagEditorCommand! },
            { AvailableKeyCommands.AdvancedTagEditor, _albumVm.AteCommand! },
            { AvailableKeyCommands.DefaultTagEditor, _albumVm.DefaultTagEditorCommand! },
            { AvailableKeyCommands.PlayNow, _albumVm.PlayCommand! },
            { AvailableKeyCommands.QueueNext, _albumVm.EnqueueNextCommand! },
            { AvailableKeyCommands.QueueLast, _albumVm.EnqueueLastCommand! },
            { AvailableKeyCommands.ChangePicture, _albumVm.ChangeSelectedPictureCommand! },
            { AvailableKeyCommands.DownloadPicture, _albumVm.DownloadSelectedAlbumPictureCommand! },
            { AvailableKeyCommands.ExploreInWindowsExplorer, _albumVm.ExploreFolderCommand! }
        };
        KeyMapper.MapCommandToKeys(AlbumsListBox, albumsCommandDictionary);

        // Show Artists
        ArtistsListBox.InputBindings.Clear();
        var artistsCommandDictionary = new Dictionary<AvailableKeyCommands, RelayCommand>
        {
            { AvailableKeyCommands.ChangePicture, _artistVm.ChangeSelectedArtistPictureCommand! },
            { AvailableKeyCommands.DownloadPicture, _artistVm.DownloadSelectedArtistPictureCommand! }
        };
        KeyMapper.MapCommandToKeys(ArtistsListBox, artistsCommandDictionary);
    }

    /// <summary>
    /// Writes the visible tab into the top history entry as SubPage and stores the entry back with
    /// Poke. When the navigation stack is empty, nothing happens.
    /// </summary>
    private void UpdateHistoryWithActiveTab()
    {
        var item = NavigationStack.Peek;
        if (item is null) return;
        item.SubPage = (int)_vm.ActiveView;
        NavigationStack.Poke(item);
    }

    /// <summary>
    /// Each Show* method makes its button the only selected one and its panel the only visible one.
    /// It records the tab twice: in _vm.ActiveView, which the IActiveView members read, and in
    /// _searchViewState.ActiveTab, which tab restoration reads. It also clears the status bar.
    /// </summary>
    private void ShowArtists()
    {
        ArtistsButton.IsSelected = true;
        AlbumsButton.IsSelected = false;
        TracksButton.IsSelected = false;
        ArtistRoot.Visibility = Visibility.Visible;
        AlbumsRoot.Visibility = Visibility.Collapsed;
        TracksContentPresenter.Visibility = Visibility.Collapsed;
        _vm.ActiveView = SearchResultView.Artists;
        UpdateHistoryWithActiveTab();
        GeneralAppHelpers.GetMainWindow?.UpdateStatusBar(string.Empty);
        _searchViewState.ActiveTab = SearchResultView.Artists;
    }

    private void ShowAlbums()
    {
        ArtistsButton.IsSelected = false;
        AlbumsButton.IsSelected = true;
        TracksButton.IsSelected = false;
        ArtistRoot.Visibility = Visibility.Collapsed;
        AlbumsRoot.Visibility = Visibility.Visible;
        TracksContentPresenter.Visibility = Visibility.Collapsed;
        _vm.ActiveView = SearchResultView.Albums;
        UpdateHistoryWithActiveTab();
        GeneralAppHelpers.GetMainWindow.UpdateStatusBar(string.Empty);
        _searchViewState.ActiveTab = SearchResultView.Albums;
    }

    private void ShowTracks()
    {
        ArtistsButton.IsSelected = false;
        AlbumsButton.IsSelected = false;
        TracksButton.IsSelected = true;
        ArtistRoot.Visibility = Visibility.Collapsed;
        AlbumsRoot.Visibility = Visibility.Collapsed;
        TracksContentPresenter.Visibility = Visibility.Visible;
        _vm.ActiveView = SearchResultView.Tracks;
        UpdateHistoryWithActiveTab();
        GeneralAppHelpers.GetMainWindow.UpdateStatusBar(string.Empty);
        _searchViewState.ActiveTab = SearchResultView.Tracks;
    }

    /// <summary>
    /// Shows the results grid if it is currently hidden (first valid search).
    /// </summary>
    private void EnsureResultsPage()
    {
        // Returns early after the first search, so repeat searches leave the grids as they are.
        if (SearchGrid.Visibility == Visibility.Visible) return;
        EmptyGrid.Visibility = Visibility.Collapsed;
        SearchGrid.Visibility = Visibility.Visible;
        SearchTabs.Visibility = Visibility.Visible;
    }

    /// <summary>
    /// Restores the active tab using stored search state (tag edit / file operation).
    /// Falls back to the first non-empty tab if no tab is stored.
    /// </summary>
    private void RestoreTabStored(bool hasArtists, bool hasAlbums)
    {
        // Values outside the three named tabs, including Undefined, fall to the non-empty-tab
        // rule.
        switch (_searchViewState.ActiveTab)
        {
            case SearchResultView.Artists:
                ShowArtists();
                break;
            case SearchResultView.Albums:
                ShowAlbums();
                break;
            case SearchResultView.Tracks:
                ShowTracks();
                break;
            default:
                RestoreTabByArg(hasArtists, hasAlbums);
                break;
        }
    }

    /// <summary>
    /// Restores the active tab based on which result sections are non-empty.
    /// </summary>
    private void RestoreTabByArg(bool hasArtists, bool hasAlbums)
    {
        // Priority is artists, then albums, then tracks. For example, no artists and three albums
        // selects Albums. Tracks is the fallback even when it is empty, because its count is not
        // passed in.
        if (hasArtists) ShowArtists();
        else if (hasAlbums) ShowAlbums();
        else ShowTracks();
    }

    /// <summary>
    /// Restores the active tab using the strategy determined by the restore mode.
    /// In restore mode (tag edit / file operation), attempts to return to the user's
    /// previous tab. In argument mode (explicit search), selects the first non-empty tab.
    /// </summary>
    private void RestoreTabs(bool hasArtists, bool hasAlbums)
    {
        // RestoreMode is set by OnFilesTagged and cleared when a new advanced search is requested,
        // so only re-runs after tagging try the stored tab.
        if (_searchViewState.RestoreMode)
            RestoreTabStored(hasArtists, hasAlbums);
        else
            RestoreTabByArg(hasArtists, hasAlbums);
    }

    /// <summary>
    /// Updates tab visibility based on whether each tab has results.
    /// </summary>
    private void UpdateTabVisibility(bool hasArtists, bool hasAlbums, bool hasTracks)
    {
        // Only the buttons change; the selected tab does not. When every section is empty, Tracks
        // is still selected even though its button is collapsed.
        ArtistsButton.Visibility = hasArtists ? Visibility.Visible : Visibility.Collapsed;
        AlbumsButton.Visibility = hasAlbums ? Visibility.Visible : Visibility.Collapsed;
        TracksButton.Visibility = hasTracks ? Visibility.Visible : Visibility.Collapsed;
    }

    /// <summary>
    /// Records the query and advanced mode before any await, so OnFilesTagged can repeat this
    /// search.
    /// </summary>
    private async Task InternalPerformAdvancedSearch(string data)
    {
        _searchViewState.SearchTerm = data;
        _searchViewState.AdvancedMode = true;
        _vm.IsBusy = true;

        // The query goes to the track business layer; the second argument is passed empty.
        var res = await TrackViewBusiness.GetTracksFromQuery(data, String.Empty);

        // The track results are pushed to the page on the UI thread.
        GeneralAppHelpers.InvokeOnUiThread(delegate
        {
            EmptyGrid.Visibility = Visibility.Collapsed;
            _tracksPage.UpdateItemSource(res);
        });
        GeneralAppHelpers.GetMainWindow.UpdateStatusBar(string.Empty);
        // Albums
        var ids = new HashSet<int>();
        // Albums and artists are derived from the matched tracks, so only albums and artists that
        // own a hit appear. The set removes duplicates: twelve tracks from two albums give two
        // album ids.
        foreach (var track in res) ids.Add(track.AlbumId);
        await _albumVm.GetAbumsFromAlbumIds(ids);

        // Artists
        ids.Clear();
        // The same set is cleared and reused, this time for the tracks' detail ids, which the
        // artist view model turns into artists.
        foreach (var track in res) ids.Add(track.DetailId);
        await _artistVm.GetArtistIdsFromDetailIds(ids);

        var hasArtists = _artistVm.Artists.Count > 0;
        var hasAlbums = _albumVm.Albums.Count > 0;
        var hasTracks = res.Count > 0;

        // The tab is chosen before the grid is revealed and the buttons are hidden. The list
        // sources are bound last, after both view models hold their results.
        RestoreTabs(hasArtists, hasAlbums);
        EnsureResultsPage();
        UpdateTabVisibility(hasArtists, hasAlbums, hasTracks);
        ArtistsListBox.SetItemSource(_artistVm.Artists);
        AlbumsListBox.SetItemSource(_albumVm.Albums);
        _vm.IsBusy = false;
        GeneralAppHelpers.GetMainWindow.EnableNavigationButtons(true);
    }

    /// <summary>
    /// Stores the caller's tab, so an explicit tab from the event, or the current tab on a re-run
    /// after tagging, is restored below. Artists, albums and tracks are fetched one after another.
    /// The tracks search uses the fields the simple search service currently marks as active.
    /// </summary>
    private async Task ShowSearchResults(string searchTerm, SearchResultView viewType)
    {
        _searchViewState.SearchTerm = searchTerm;
        _searchViewState.ActiveTab = viewType;
        _searchViewState.AdvancedMode = false;

        EmptyGrid.Visibility = Visibility.Collapsed;
        _vm.IsBusy = true;

        // The active fields are read once, before any await, and reused for the track search.
        var fields = SimpleSearchService.ActiveFields;

        await _artistVm.GetArtistsFromExpression(searchTerm);
        await _albumVm.GetAlbumsFromExpression(searchTerm);

        var searchResult = await TrackViewBusiness.GetTracksFromSearch(searchTerm, fields);
        _tracksPage.UpdateItemSource(searchResult);

        var hasArtists = _artistVm.Artists.Count > 0;
        var hasAlbums = _albumVm.Albums.Count > 0;
        var hasTracks = searchResult.Count > 0;

        GeneralAppHelpers.InvokeOnUiThread(delegate
        {
            // Capture before tab restoration since RestoreTabStored modifies it
            bool wasExplicitSearch = _searchViewState.ActiveTab != SearchResultView.Undefined;

            // Restore the active tab based on search type
            if (wasExplicitSearch)
                RestoreTabStored(hasArtists, hasAlbums);
            else
                RestoreTabByArg(hasArtists, hasAlbums);

            // Hides the button of each empty section after the tab choice; the choice itself does
            // not look at button visibility.
            UpdateTabVisibility(hasArtists, hasAlbums, hasTracks);
            EnsureResultsPage();

            // Always set item sources after restore
            ArtistsListBox.SetItemSource(_artistVm.Artists);
            // Busy state and navigation buttons are released only after both lists are bound.
            AlbumsListBox.SetItemSource(_albumVm.Albums);
            _vm.IsBusy = false;
            GeneralAppHelpers.GetMainWindow.EnableNavigationButtons(true);
        });
    }

    #endregion

    #region ISelectFile Impl

    /// <summary>
    /// This view has no folder of its own, so the selected folder is always empty.
    /// </summary>
    public string SelectedFolder => string.Empty;

    /// <summary>
    /// File picking for this control goes through the picture file helper with the given default
    /// path.
    /// </summary>
    public string SelectFile(string defaultPath)
    {
        return SelectPictureFileHelper.SelectFile(defaultPath);
    }

    #endregion

    #region Event Handlers

    /// <summary>
    /// Runs when the control loads. It marks SearchResults as the active view type, which the quick
    /// tag editor handlers below compare against, then rebinds both lists and moves focus to
    /// NoResultsTb.
    /// </summary>
    private async void SearchResultsPage_OnLoaded(object sender, RoutedEventArgs e)
    {
        await _tracksPage.AdjustFilterForTrackViewsAsync();
        GlobalViewStates.ActiveViewType = ViewTypes.SearchResults;
        GeneralAppHelpers.GetMainWindow.EnableNavigationButtons(true);
        AlbumsListBox.SetItemSource(_albumVm.Albums);
        ArtistsListBox.SetItemSource(_artistVm.Artists);
        NoResultsTb.Focus();
    }

    #endregion

    #region IActiveView Impl

    /// <summary>
    /// On the Artists tab, or with no tab set, there are no selected tracks and null is returned.
    /// </summary>
    public IEnumerable<INeonTrack> SelectedNeonTracks => _vm.ActiveView switch
    {
        SearchResultView.Albums => _albumVm.SelectedNeonTracks ?? null!,
        SearchResultView.Tracks => _tracksPage.SelectedNeonTracks ?? null!,
        _ => null!
    };

    /// <summary>
    /// Returns every album in the results, not just the selected ones; the next property does the
    /// same for artists.
    /// </summary>
    public IEnumerable<INeonAlbum> SelectedNeonAlbums => _albumVm.Albums!;

    public IEnumerable<INeonArtist> SelectedNeonArtists => _artistVm.Artists!;

    /// <summary>
    /// Null on every tab except Albums.
    /// </summary>
    public INeonAlbum? SelectedAlbum => _vm.ActiveView == SearchResultView.Albums ? _albumVm.SelectedAlbum! : null;

    public string SelectedFile => _vm.ActiveView == SearchResultView.Tracks ? _tracksPage.SelectedFile : string.Empty;

    /// <summary>
    /// On the Artists tab this yields an empty file list rather than null.
    /// </summary>
    public async Task<IMFileList> SelectedFilesAsync()
    {
        return _vm.ActiveView switch
        {
            SearchResultView.Albums => await _albumVm.SelectedFilesAsync(),
            SearchResultView.Tracks => await _tracksPage.SelectedFilesAsync(),
            _ => new IMFileList()
        };
    }

    /// <summary>
    /// For albums, the full file list is built just to take its count.
    /// </summary>
    public async Task<int> SelectedFilesCountAsync()
    {
        return _vm.ActiveView switch
        {
            SearchResultView.Albums => (await _albumVm.SelectedFilesAsync()).Files.Count,
            SearchResultView.Tracks => await _tracksPage.SelectedFilesCountAsync(),
            _ => 0
        };
    }

    public void SyncSongPositionBar()
    {
        if (_vm.ActiveView == SearchResultView.Tracks)
        {
            _tracksPage.TracksControl.RefreshGridViewItems();
        }
    }

    #endregion

    #region Additional IActiveView Impl

    /// <summary>
    /// Computed synchronously and wrapped in a finished task. On the Albums tab it is true when one
    /// album is selected or any album is checked in multi-select.
    /// </summary>
    public Task<bool> ViewHasFilesAsync()
    {
        var hasFiles = _vm.ActiveView switch
        {
            SearchResultView.Albums => _albumVm.SelectedAlbum is not null ||
                                       _albumVm.Albums.Any(x => x.IsSelected),
            SearchResultView.Tracks => _tracksPage.TracksControl.HasItems,
            _ => false
        };
        return Task.FromResult(hasFiles);
    }

    /// <summary>
    /// Only the tracks page supports this; the other tabs do nothing.
    /// </summary>
    public async Task SelectAllFilesIfNoneSelectedAsync()
    {
        if (_vm.ActiveView == SearchResultView.Tracks)
        {
            await _tracksPage.SelectAllFilesIfNoneSelectedAsync();
        }
    }

    /// <summary>
    /// Multi-select exists only for albums, so the call is ignored on the other tabs.
    /// </summary>
    public void ToggleMultiselect()
    {
        if (_vm.ActiveView == SearchResultView.Albums)
        {
            _albumVm.ToggleMultiselectCommand.Execute(null);
        }
    }

    /// <summary>
    /// Null on the Artists tab, so callers must check it before executing. The same applies to
    /// ActiveExecScriptCommand.
    /// </summary>
    public RelayCommand ActiveSetReleaseTypeCommand => _vm.ActiveView switch
    {
        SearchResultView.Albums => _albumVm.SetReleaseTypeCommand,
        SearchResultView.Tracks => _tracksPage.ActiveSetReleaseTypeCommand,
        _ => null!
    };

    public RelayCommand ActiveExecScriptCommand => _vm.ActiveView switch
    {
        SearchResultView.Albums => _albumVm.ExecScriptCommand,
        SearchResultView.Tracks => _tracksPage.ActiveExecScriptCommand,
        _ => null!
    };

    /// <summary>
    /// Ignores the active tab. With multi-select on, it returns the checked albums, or all albums
    /// when none are checked; for example, five albums with two checked return those two. With
    /// multi-select off, it always returns every album.
    /// </summary>
    public async Task<IEnumerable<HeliumAlbum>> SelectedAlbumsAsync()
    {
        if (HeliumGlobal.Instance.MultiSelectAlbums)
        {
            return _albumVm.Albums.Count(x => x.IsSelected) <= 0
                ? _albumVm.Albums
                : _albumVm.Albums.Where(x => x.IsSelected);
        }

        return await Task.FromResult(_albumVm.Albums);
    }

    public async Task<IEnumerable<HeliumArtist>> SelectedArtistsAsync()
    {
        // On the Artists tab, every found artist is returned, sorted by name. On any other tab
        // the call goes to the tracks page.
        if (_vm.ActiveView == SearchResultView.Artists)
        {
            var artists = new List<HeliumArtist>();
            foreach (var artist in _artistVm.Artists) artists.Add(artist);
            // Copies the collection, then sorts it by ArtistName with the default string comparer.
            return artists.OrderBy(x => x.ArtistName);
        }

        return await _tracksPage.SelectedArtistsAsync();
    }

    #endregion

    #region Little helpers

    public ViewModelBase ViewModel { get; } = default!;
    /// <summary>
    /// Both view models are assigned once in the constructor and live as long as the control.
    /// </summary>
    private readonly ArtistViewVm _artistVm;
    private readonly AlbumViewModel _albumVm;

    /// <summary>
    /// Builds the dictionary on every call and returns null for an unknown key. Keys must stay
    /// unique: the initializer calls Add, which throws on a duplicate. That is why the artist
    /// commands carry the Art_ prefix beside album keys such as ViewOriginalCommand.
    /// </summary>
    public RelayCommand? CommandByKey(string key)
    {
        var relayCommand = new Dictionary<string, RelayCommand>
        {
            // Artists -------
            { "Art_EditArtistCommand", _artistVm.EditArtistCommand! },
            { "Art_RenameArtistCommand", _artistVm.RenameArtistCommand! },
            { "Art_ChangeArtistPictureCommand", _artistVm.ChangeArtistPictureCommand! },
            { "Art_DownloadArtistPictureCommand", _artistVm.DownloadArtistPictureCommand! },
            { "Art_ClearArtistPictureCommand", _artistVm.ClearArtistPictureCommand! },
            { "Art_ViewOriginalCommand", _artistVm.ViewOriginalCommand! },
            // Albums ------------
            { "EnqueueNextCommand", _albumVm.EnqueueNextCommand! },
            { "EnqueueLastCommand", _albumVm.EnqueueLastCommand! },
            { "AddToPlaylistCommand", _albumVm.AddToPlaylistCommand! },
            { "TagEditorCommand", _albumVm.TagEditorCommand! },
            { "RenameAlbumCommand", _albumVm.RenameAlbumCommand! },
            { "ChangePictureCommand", _albumVm.ChangePictureCommand! },
            { "DownloadAlbumPictureCommand", _albumVm.DownloadAlbumPictureCommand! },
            { "ClearPictureCommand", _albumVm.ClearPictureCommand! },
            { "ViewOriginalCommand", _albumVm.ViewOriginalCommand! },
            { "SaveAlbumPictureToTagsCommand", _albumVm.SaveAlbumPictureToTagsCommand! },
            { "ExploreFolderCommand", _albumVm.ExploreFolderCommand! },
            { "BrowseFolderInMeCommand", _albumVm.BrowseFolderInMeCommand! },
            { "DeleteCommand", _albumVm.DeleteCommand! },
            { "EditReviewCommand", _albumVm.EditReviewCommand! },
            { "AssignToVolume", _albumVm.AssignAlbumToVolumeCommand! },
            { "ResetVolume", _albumVm.ResetAlbumVolumeCommand! }
        };

        return !relayCommand.TryGetValue(key, out var command) ? null : command;
    }

    /// <summary>
    /// Checks the selected buttons in order (artists, albums, tracks) and returns an empty string
    /// when none is selected.
    /// </summary>
    public string StatusbarText
    {
        get
        {
            if (ArtistsButton.IsSelected) return GeneralAppHelpers.GenericArtistStatus(_artistVm.Artists.Count);
            if (AlbumsButton.IsSelected) return GeneralAppHelpers.GenericAlbumStatus(_albumVm.Albums.Count);
            return TracksButton.IsSelected ? _tracksPage.GenericStatusbarText : string.Empty;
        }
    }

    /// <summary>
    /// On the Artists tab, or with no tab selected, the result is an empty list.
    /// </summary>
    public IMFileList AllFilesInView
    {
        get
        {
            if (AlbumsButton.IsSelected) return _albumVm.AllFilesInView;
            return TracksButton.IsSelected ? _tracksPage.AllFilesInView : new IMFileList();
        }
    }

    public void InvokeSelectColumns()
    {
        _tracksPage.InvokeSelectColumns();
    }

    public void ToggleQuickTagEditor(bool change = true)
    {
        _tracksPage.ToggleQuickTagEditor(change);
    }

    /// <summary>
    /// Makes the list a focus scope before focusing it. On the Tracks tab, the tracks page handles
    /// focus itself.
    /// </summary>
    public void SetFocusToListView()
    {
        Log.Info("SearchResultsUserControl: SetFocusToListView");
        if (ArtistsButton.IsSelected)
        {
            FocusManager.SetIsFocusScope(ArtistsListBox, true);
            ArtistsListBox.Focus();
            return;
        }

        if (AlbumsButton.IsSelected)
        {
            FocusManager.SetIsFocusScope(AlbumsListBox, true);
            AlbumsListBox.Focus();
            return;
        }

        if (TracksButton.IsSelected)
        {
            _tracksPage.SetFocusToListView();
        }
    }

    #endregion

    #region Menu and Event Handlers

    /// <summary>
    /// Unloads the tracks page and both list boxes together.
    /// </summary>
    public void UnloadContent()
    {
        _tracksPage.UnloadContent();
        AlbumsListBox.UnloadContent();
        ArtistsListBox.UnloadContent();
    }

    /// <summary>
    /// Maps each menu item's Tag to an album command; slots 6 and 24 hold null. The selected
    /// album's id goes along with the map, or -1 when nothing is selected.
    /// </summary>
    private async void MenuClickHandler(object sender, RadRoutedEventArgs e)
    {
        Dictionary<int, RelayCommand?> cmds = new()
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

        var id = _vm.SelectedAlbum?.AlbumId ?? -1;

        await GeneralAppHelpers.HandleAlbumMenu(((FrameworkElement)sender).Tag, id, cmds);
    }

    /// <summary>
    /// Does nothing without a selected artist. The Tag is unboxed as an int; a Tag of another type
    /// throws, and the exception is caught and logged below. Tags outside 0 to 5 do nothing. Each
    /// command receives the artist id as its parameter.
    /// </summary>
    private void ArtistRadMenuItem_OnClick(object sender, RadRoutedEventArgs e)
    {
        var artist = ArtistsListBox.SelectedArtist();
        if (artist is null) return;

        try
        {
            var itemId = artist.ArtistId;
            var item = ((FrameworkElement)sender).Tag;

            switch ((int)item)
            {
                case 0:
                    _artistVm.ChangeArtistPictureCommand?.Execute(itemId);
                    break;
                case 1:
                    _artistVm.ViewOriginalCommand?.Execute(itemId);
                    break;
                case 2:
                    _artistVm.EditArtistCommand?.Execute(itemId);
                    break;
                case 3:
                    _artistVm.DownloadArtistPictureCommand?.Execute(itemId);
                    break;
                case 4:
                    _artistVm.ClearArtistPictureCommand?.Execute(itemId);
                    break;
                case 5:
                    _artistVm.RenameArtistCommand?.Execute(itemId);
                    break;
            }
        }
        catch (Exception ex)
        {
            Log.Error("Search: ArtistRadMenuItem_OnClick, ex: " + ex.Message + ", st:" + ex.StackTrace);
        }
    }

    public void UndoChanges()
    {
        // Nothing to do
    }

    /// <summary>
    /// Only the tracks page shows per-track BPM, so the update goes to it alone.
    /// </summary>
    private void OnBpmUpdated(BpmUpdatedEvent data)
    {
        _tracksPage.UpdateBpmForTrack(data.DetailId);
    }

    private void OnDropOperationCompleted(DropOperationCompletedEvent data)
    {
        _tracksPage.Rebind(true, true);
    }

    /// <summary>
    /// Shortcuts are rebuilt because the key assignments can change with the options.
    /// </summary>
    private void OnOptionsUpdated(OptionsUpdatedEvent data)
    {
        _tracksPage.UpdateOptions();
        BindShortCuts();
    }

    private void OnRedrawAlbumView(RedrawAlbumViewEvent data)
    {
        AlbumsListBox.RefreshItems();
    }

    /// <summary>
    /// Sets RestoreMode before re-running, so the advanced path returns to the stored tab. The
    /// simple path passes the current tab along. The search runs through the dispatcher, and the
    /// task that Invoke returns is awaited, so this handler finishes only when the re-run is done.
    /// </summary>
    private async Task OnFilesTagged(FilesTaggedEvent data)
    {
        _searchViewState.RestoreMode = true;

        if (_searchViewState.AdvancedMode)
            await GeneralAppHelpers.CurrentDispatcher.Invoke(async () =>
                await InternalPerformAdvancedSearch(_searchViewState.SearchTerm));
        else
            await GeneralAppHelpers.CurrentDispatcher.Invoke(async () =>
                await ShowSearchResults(_searchViewState.SearchTerm, _searchViewState.ActiveTab));
    }

    /// <summary>
    /// On the Albums tab, the list is refreshed only if the changed album is among the results. On
    /// the Tracks tab, the id goes to the tracks page. On the Artists tab, the event is ignored.
    /// </summary>
    private void OnAlbumCollectionChanged(AlbumCollectionChangedEvent data)
    {
        if (AlbumsButton.IsSelected)
        {
            var album = _albumVm.Albums.FirstOrDefault(x => x.AlbumId == data.AlbumId);
            if (album is not null)
            {
                album.AlbumId = album.AlbumId;
                AlbumsListBox.RefreshItems();
            }
            return;
        }

        if (TracksButton.IsSelected) _tracksPage.AlbumCollectionChanged(data.AlbumId);
    }

    /// <summary>
    /// Same routing as above, but the album list is not redrawn.
    /// </summary>
    private void OnAlbumCollectionChangedUpdatedIdOnly(AlbumCollectionChangedUpdatedIdOnlyEvent data)
    {
        if (AlbumsButton.IsSelected)
        {
            var album = _albumVm.Albums.FirstOrDefault(x => x.AlbumId == data.AlbumId);
            if (album is not null) album.AlbumId = album.AlbumId;
            return;
        }

        if (TracksButton.IsSelected) _tracksPage.AlbumCollectionChangedUpdateIdOnly(data.AlbumId);
    }

    /// <summary>
    /// Refreshes the album list or the tracks page's album view, depending on the selected tab; the
    /// Artists tab ignores it.
    /// </summary>
    private void OnAlbumCollectionsChanged(AlbumCollectionsChangedEvent data)
    {
        if (AlbumsButton.IsSelected)
        {
            AlbumsListBox.RefreshItems();
            return;
        }

        if (TracksButton.IsSelected) _tracksPage.AlbumsRoot.AlbumCollectionsChanged();
    }

    /// <summary>
    /// Acts only while another view is active: the embedded tracks page is toggled with change set
    /// to false.
    /// </summary>
    private void OnQuickTagEditorChanged(QuickTagEditorChangedEvent data)
    {
        if (GlobalViewStates.ActiveViewType != ViewTypes.SearchResults)
            ToggleQuickTagEditor(false);
    }

    /// <summary>
    /// While another view is active, the embedded page's quick tag column takes its width from the
    /// global MyComputerQtWidth setting.
    /// </summary>
    private void OnQuickTagEditorResized(QuickTagEditorResizedEvent data)
    {
        if (GlobalViewStates.ActiveViewType != ViewTypes.SearchResults)
            _tracksPage.QtColumnDef.Width = new GridLength(HeliumGlobal.Instance.MyComputerQtWidth);
    }

    private void OnQuickTagEditorTemplateChanged(QuickTagEditorTemplateChangedEvent data)
    {
        _tracksPage.QuickTagUserControl.Populate();
    }

    /// <summary>
    /// The event's tab is cast straight to SearchResultView. A value outside the named members
    /// leads to the non-empty-tab rule.
    /// </summary>
    private async Task OnShowSearchResults(ShowSearchResultsEvent data)
    {
        await ShowSearchResults(data.SearchArg, (SearchResultView)data.Tab);
    }

    /// <summary>
    /// Clears RestoreMode so that a fresh advanced search opens the first non-empty tab instead of
    /// the stored one.
    /// </summary>
    private async Task OnShowSearchResultsAdvanced(ShowSearchResultsAdvancedEvent data)
    {
        _searchViewState.RestoreMode = false;
        await InternalPerformAdvancedSearch(data.SearchArg);
    }

    #endregion
}
