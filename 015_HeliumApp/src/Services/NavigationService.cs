/*
 * Decides which page control a WPF content host shows, and keeps the back/forward history, the
 * global active view type and the insights pages' originating views in step. Callers build a
 * NavigationRequest and pass it to NavigateAsync, which moves to the UI thread and calls the
 * per-page Show method for the requested page type. Each Show method creates its page on first use
 * and caches it, checks guards such as tool access or an already-active view, prepares the page,
 * and hands it to GenericChangeView. GenericChangeView updates the active view type, unloads the
 * old content, records history, swaps the host content and publishes a NavigationEvent. The cached
 * pages are also used by the refresh, song-change, favourite and shutdown hooks, which act only on
 * pages that already exist.
 */
using System.Windows;
using System.Windows.Controls;
using Helium.App.Classes;
using Helium.App.Dialogs;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Events;
using Helium.App.Infrastructure.Interfaces;
using Helium.App.Models;
using Helium.App.Models.Types;
using Helium.App.Types;
using Helium.App.UserControls;
using Helium.App.UserControls.Views;
using Helium.App.ViewModels;
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Types;
using Helium.Core.Utils;
using IImLog = Helium.Abstractions.Interfaces.IImLog;
using ArtistDetailsUserControl = Helium.App.UserControls.Views.ArtistDetailsUserControl;
using LabelDetailsUserControl = Helium.App.UserControls.Views.LabelDetailsUserControl;
using PlayQueueUserControl = Helium.App.UserControls.Views.PlayQueueUserControl;
using TracksPageUserControl = Helium.App.UserControls.Views.TracksPageUserControl;
using YearsPageUserControl = Helium.App.UserControls.Views.YearsPageUserControl;
using PlaylistPageUserControl = Helium.App.UserControls.Views.PlaylistPageUserControl;

namespace Helium.App.Services;

/// <summary>
/// Single source of truth for all navigation state in the application.
/// </summary>
public sealed class NavigationService : INavigationService
{
    /// <summary>
    /// History of navigation arguments. Back, forward and index navigation take arguments from it
    /// and replay them through NavigateAsync as new requests.
    /// </summary>
    private readonly INavigationStack _navigationStack;
    private readonly IEventAggregator _eventAggregator;
    private readonly IImLog _log;
    /// <summary>
    /// Set by SetContentHost. GenericChangeView writes to it with a null-forgiving operator, so it
    /// must be set before any page is shown.
    /// </summary>
    private ContentControl? _contentHost;
    /// <summary>
    /// Optional callback that disables the navigation buttons while content is swapped and enables
    /// them again afterwards. When it is unset, the swap runs without touching the buttons.
    /// </summary>
    private Action<bool>? _enableNavigationButtons;

    /// <summary>
    /// Cached page controls. Each stays null until its accessor or Show method first creates it,
    /// and is then reused for every later visit, so a page keeps its state when the user navigates
    /// away and back.
    /// </summary>
    private PlayQueueUserControl? _playQueue;
    private TheatreModeUserControl? _theatreModePage;
    private ShaderUserControl? _shaderPage;
    private PlayedThisDayUserControl? _playedThisDayPage;
    private YearsPageUserControl? _yearsPage;
    private GenreViewUserControl? _genrePage;
    private MyComputerUserControl? _myComputerPage;
    private SimilarArtistsUserControl? _similarArtistsPage;
    private SimilarAlbumsUserControl? _similarAlbumsPage;
    private AlbumDetailsUserControl? _albumDetailsPage;
    private LabelDetailsUserControl? _labelDetailsPage;
    private ArtistDetailsUserControl? _artistDetailsPage;
    private TrackDetailsUserControl? _trackDetailsPage;
    private PlaylistPageUserControl? _playlistsPage;
    private LabelPageUserControl? _labelsViewPage;
    private StatisticsUserControl? _statisticsPage;
    private TopStatisticsUserControl? _topStatisticsPage;
    private SearchResultsUserControl? _searchResultsPage;
    private NewMusicExplorerUserControl? _newMusicExplorerPage;
    private ArtistViewUserControl? _artistsViewPage;
    private TracksPageUserControl? _tracksPage;
    private AlbumViewUserControl? _albumView;

    /// <summary>
    /// Insights page controls. Their accessors create them without subscribing to events. Most of
    /// them get their view model through SetViewModel in the matching Show method each time they
    /// are shown.
    /// </summary>
    private AlbumInsightsPage? _albumInsightsPage;
    private ArtistInsightsPage? _artistInsightsPage;
    private LabelInsightsPage? _labelInsightsPage;
    private GenreInsightsPage? _genreInsightsPage;
    private CountryInsightsPage? _countryInsightsPage;
    private CountryInsightPage? _countryInsightPage;
    private YearInsightsPage? _yearInsightsPage;
    private TrackInsightsPage? _trackInsightsPage;
    /// <summary>
    /// Track insights view model, set either by SetTrackInsightsVm or from the tracks page on the
    /// first track insights visit. Once it is set, every later track insights visit reuses it
    /// without asking the tracks page again.
    /// </summary>
    private TracksVm? _lastTrackInsightsVm;
    
    /// <summary>
    /// For each insights page, the view type that was active when that page was last opened by a
    /// request with AddToHistory. It is reported as OriginatingPage in the NavigationEvent.
    /// Requests without AddToHistory leave the stored value unchanged.
    /// </summary>
    private ViewTypes _trackInsightsOriginatingViewType;
    private ViewTypes _albumInsightsOriginatingViewType;
    private ViewTypes _artistInsightsOriginatingViewType;
    private ViewTypes _labelInsightsOriginatingViewType;
    private ViewTypes _genreInsightsOriginatingViewType;
    private ViewTypes _countryInsightsOriginatingViewType;
    private ViewTypes _countryInsightOriginatingViewType;
    private ViewTypes _yearInsightsOriginatingViewType;
    
    #region Lifecycle

    /// <summary>
    /// Stores the dependencies and subscribes to the two events this service handles itself, so
    /// both handlers are live from construction onward.
    /// </summary>
    public NavigationService(
        INavigationStack navigationStack,
        IEventAggregator eventAggregator,
        IImLog log)
    {
        _navigationStack = navigationStack;
        _eventAggregator = eventAggregator;
        _log = log;

        // The filter handler is async because it may have to create and initialise the tracks page
        // before it navigates.
        _eventAggregator.SubscribeAsync<TrackInsightsFilterEvent>(OnTrackInsightsFilterEvent);
        _eventAggregator.Subscribe<PlayedThisDayEvent>(OnPlayedThisDay);
    }

    /// <summary>
    /// Reads the application-wide active view type that GenericChangeView writes. The service keeps
    /// no copy of its own, so other writers to GlobalViewStates are reflected here as well.
    /// </summary>
    public ViewTypes ActivePage => GlobalViewStates.ActiveViewType;

    public bool CanGoBack => _navigationStack.CanGoBack;
    public bool CanGoForward => _navigationStack.CanGoForward;

    public INavigationStack NavigationStack => _navigationStack;

    public void SetContentHost(ContentControl host)
    {
        _contentHost = host;
    }

    public void SetEnableNavigationButtonsAction(Action<bool> action)
    {
        _enableNavigationButtons = action;
    }

    /// <summary>
    /// The shader page comes from outside instead of being created lazily. ShowVisualizationsView
    /// does nothing until this has been called.
    /// </summary>
    public void SetShaderPage(ShaderUserControl shaderPage)
    {
        _shaderPage = shaderPage;
    }

    /// <summary>
    /// Replaces the cached track insights view model, so the next track insights visit uses this
    /// one instead of preparing one from the tracks page.
    /// </summary>
    public void SetTrackInsightsVm(TracksVm vm)
    {
        _lastTrackInsightsVm = vm;
    }

    #endregion


    #region Public navigation methods

    ///<inheritdoc />
    public async Task NavigateAsync(NavigationRequest request)
    {
        // With no current Application there is no dispatcher, and the navigation runs on the
        // caller's thread.
        var dispatcher = Application.Current?.Dispatcher;
        if (dispatcher is not null && !dispatcher.CheckAccess())
        {
            // Posts the whole navigation to the UI thread and leaves, so the switch below runs
            // only on the dispatcher thread or when there is no dispatcher.
            await dispatcher.InvokeAsync(() => NavigateAsync(request));
            return;
        }

        try
        {
            // Picks the Show method for the requested page type. A page type without a case
            // changes nothing and raises no error.
            switch (request.Page)
            {
                case NavPageType.MusicExplorer: await ShowMusicExplorerAsync(request); break;
                case NavPageType.Albums: ShowAlbumsView(request); break;
                case NavPageType.AlbumDetails: await ShowAlbumDetails(request); break;
                case NavPageType.Artists: ShowArtistsView(request); break;
                case NavPageType.ArtistDetails: await ShowArtistDetails(request); break;
                case NavPageType.Labels: ShowLabelsView(request); break;
                case NavPageType.LabelDetails: ShowLabelDetails(request); break;
                case NavPageType.PlayQueue: ShowPlayQueueView(request); break;
                case NavPageType.Tracks: await ShowTracksView(request); break;
                case NavPageType.TrackDetails: ShowTrackDetails(request); break;
                case NavPageType.Playlists: ShowPlaylistsView(request); break;
                case NavPageType.Genres: await ShowGenresView(request); break;
                case NavPageType.Years: await ShowYearsView(request); break;
                case NavPageType.Statistics: ShowStatisticsView(request); break;
                case NavPageType.TopStatistics: ShowTopStatisticsView(request); break;
                case NavPageType.PlayedThisDay: ShowPlayedThisDay(request); break;
                case NavPageType.SearchResult: ShowSearchResultsView(request); break;
                case NavPageType.MyComputer: ShowMyComputerView(request); break;
                case NavPageType.SimilarArtists: await ShowSimilarArtists(request); break;
                case NavPageType.SimilarAlbums: await ShowSimilarAlbums(request); break;
                case NavPageType.AlbumInsights: ShowAlbumInsightsView(request); break;
                case NavPageType.ArtistInsights: ShowArtistInsightsView(request); break;
                case NavPageType.LabelInsights: ShowLabelInsightsView(request); break;
                case NavPageType.GenreInsights: await ShowGenreInsightsView(request); break;
                case NavPageType.CountryInsights: await ShowCountryInsightsView(request); break;
                case NavPageType.CountryInsight: await ShowCountryInsightView(request); break;
                case NavPageType.YearInsights: await ShowYearInsightsView(request); break;
                case NavPageType.TrackInsights: await ShowTrackInsightsView(request); break;
                case NavPageType.Visualizations: ShowVisualizationsView(); break;
                case NavPageType.Theatre: ShowTheatreModeView(); break;
            }
        }
        catch (Exception ex)
        {
            // An exception thrown by any Show method becomes a generic message box and a log entry
            // tagged with the page name, so a failed page change does not reach the caller.
            MessageBoxWindow.ShowMessage("Unable to change view", "");
            _log.Error("Unable to change view",ex, new Dictionary<string, string>{{"Page", request.Page.ToString()}});
        }
    }

    /// <inheritdoc />
    public async Task GoBackAsync()
    {
        // Does nothing at the start of history, so callers may call it without checking CanGoBack
        // first.
        if (!_navigationStack.CanGoBack)
            return;

        // Takes the arguments for the previous entry from the stack and replays them as a new
        // request through the normal dispatch path.
        var args = _navigationStack.GoBack();
        await NavigateAsync(NavigationRequest.FromNavigationArguments(args));
    }

    /// <inheritdoc />
    public async Task GoForwardAsync()
    {
        if (!_navigationStack.CanGoForward)
            return;

        var args = _navigationStack.GoForward();
        await NavigateAsync(NavigationRequest.FromNavigationArguments(args));
    }

    /// <inheritdoc />
    public async Task NavigateToIndexAsync(int index)
    {
        // There is no range check here. The index goes straight to the stack, which decides how to
        // handle an index out of range.
        var args = _navigationStack.GoToIndex(index);
        await NavigateAsync(NavigationRequest.FromNavigationArguments(args));
    }

    /// <inheritdoc />
    public async Task GoBackOrDefaultAsync(bool artistView = false)
    {
        // With history, this behaves like GoBackAsync. Without history, it falls back to an
        // unfiltered list page: GoBackOrDefaultAsync(true) on an empty stack shows Artists with
        // FilterTypes None, and the default false shows Albums.
        if (_navigationStack.CanGoBack)
            await GoBackAsync();
        else
            await NavigateAsync(new NavigationRequest
            {
                Page = artistView ? NavPageType.Artists : NavPageType.Albums,
                FilterArguments = new NavFilterArguments
                {
                    FilterTypes = NavFilterTypes.None
                }
            });
    }

    #endregion

    #region View creation

    /// <summary>
    /// Returns the page control that corresponds to the currently active view type.
    /// </summary>
    public IActiveView? ActiveView => GetActiveView();

    /// <summary>
    /// Creates the explorer page once, awaits its DefaultInit, and then subscribes it to events.
    /// Later calls return the cached instance without running DefaultInit again.
    /// </summary>
    private async Task<NewMusicExplorerUserControl> NewMusicExplorerPage()
    {
        if (_newMusicExplorerPage is null)
        {
            _newMusicExplorerPage = new NewMusicExplorerUserControl();
            await _newMusicExplorerPage.DefaultInit();
            InternalViewCreated(_newMusicExplorerPage);
        }

        return _newMusicExplorerPage;
    }

    /// <summary>
    /// Lazy album list page. It calls SubscribeToEvents on the control directly instead of going
    /// through InternalViewCreated, but the subscription happens only once, at creation.
    /// </summary>
    private AlbumViewUserControl AlbumViewPage
    {
        get
        {
            if (_albumView is null)
            {
                _albumView = new AlbumViewUserControl();
                _albumView.SubscribeToEvents();
            }

            return _albumView;
        }
    }

    /// <summary>
    /// Lazy album details page, subscribed to events when it is created. ShowAlbumDetails loads the
    /// album into it before each display.
    /// </summary>
    private AlbumDetailsUserControl AlbumDetailsPage
    {
        get
        {
            if (_albumDetailsPage is null)
            {
                _albumDetailsPage = new AlbumDetailsUserControl();
                InternalViewCreated(_albumDetailsPage);
            }

            return _albumDetailsPage;
        }
    }

    /// <summary>
    /// Lazy artist list page. ShowArtistsView and the Ensure method both create it through this
    /// accessor, so both get the same instance.
    /// </summary>
    private ArtistViewUserControl ArtistViewPage
    {
        get
        {
            if (_artistsViewPage is null)
            {
                _artistsViewPage = new ArtistViewUserControl();
                InternalViewCreated(_artistsViewPage);
            }

            return _artistsViewPage;
        }
    }

    /// <summary>
    /// Lazy artist details page, created once with a fixed Tag value and subscribed to events on
    /// creation.
    /// </summary>
    private ArtistDetailsUserControl ArtistDetailsPage
    {
        get
        {
            if (_artistDetailsPage is null)
            {
                _artistDetailsPage = new ArtistDetailsUserControl { Tag = "303909" };
                InternalViewCreated(_artistDetailsPage);
            }

            return _artistDetailsPage;
        }
    }

    /// <summary>
    /// Lazy label list page. ShowLabelsView calls RebindInterfaces on it before every display.
    /// </summary>
    private LabelPageUserControl LabelViewPage
    {
        get
        {
            if (_labelsViewPage is null)
            {
                _labelsViewPage = new LabelPageUserControl();
                InternalViewCreated(_labelsViewPage);
            }

            return _labelsViewPage;
        }
    }

    /// <summary>
    /// Lazy label details page. The label to show reaches it through LabelSelectedEvent, which
    /// ShowLabelDetails publishes after the swap.
    /// </summary>
    private LabelDetailsUserControl LabelDetailsPage_
    {
        get
        {
            if (_labelDetailsPage is null)
            {
                _labelDetailsPage = new LabelDetailsUserControl();
                InternalViewCreated(_labelDetailsPage);
            }

            return _labelDetailsPage;
        }
    }

    /// <summary>
    /// Lazy My Computer page. OnAppClosing calls UnloadContent on it directly, whether or not it is
    /// the active view.
    /// </summary>
    private MyComputerUserControl MyComputerPage
    {
        get
        {
            if (_myComputerPage is null)
            {
                _myComputerPage = new MyComputerUserControl();
                InternalViewCreated(_myComputerPage);
            }

            return _myComputerPage;
        }
    }

    /// <summary>
    /// Creates the tracks page with a fixed name and the simple filter off, awaits InitViewAsync
    /// before subscribing it to events, and caches it. ShowTracksView, the track insights view and
    /// the insights filter handler all share this one instance.
    /// </summary>
    private async Task<TracksPageUserControl> TracksPageAsync()
    {
        if (_tracksPage is null)
        {
            _tracksPage = new TracksPageUserControl("TracksPage")
            {
                ViewHasSimpleFilter = false
            };

            await _tracksPage.InitViewAsync();
            InternalViewCreated(_tracksPage);
        }

        return _tracksPage;
    }

    private TrackDetailsUserControl TrackDetailsPage_
    {
        get
        {
            if (_trackDetailsPage is null)
            {
                _trackDetailsPage = new TrackDetailsUserControl();
                InternalViewCreated(_trackDetailsPage);
            }

            return _trackDetailsPage;
        }
    }

    /// <summary>
    /// Lazy playlists page. SelectedPlaylistItem and UpdateDefaultPlaylist return null or do
    /// nothing until this has created it.
    /// </summary>
    private PlaylistPageUserControl PlaylistsPage
    {
        get
        {
            if (_playlistsPage is null)
            {
                _playlistsPage = new PlaylistPageUserControl();
                _playlistsPage.SubscribeToEvents();
            }

            return _playlistsPage;
        }
    }

    /// <summary>
    /// Public accessor to the play queue control. Like the private ones, it creates the control and
    /// subscribes it to events on first access.
    /// </summary>
    public PlayQueueUserControl PlayQueuePage
    {
        get
        {
            if (_playQueue is null)
            {
                _playQueue = new PlayQueueUserControl();
                _playQueue.SubscribeToEvents();
            }

            return _playQueue;
        }
    }

    /// <summary>
    /// On first creation it subscribes the genre page to events and then awaits a full refresh, so
    /// the first visit waits for the load. ShowGenreInsightsView also calls this to reach the genre
    /// view model.
    /// </summary>
    private async Task<GenreViewUserControl> GenrePageAsync()
    {
        if (_genrePage is null)
        {
            _genrePage = new GenreViewUserControl();
            InternalViewCreated(_genrePage);

            await _genrePage.GlobalRefreshAsync();
        }

        return _genrePage;
    }

    /// <summary>
    /// Same pattern as the genre page: it subscribes on creation, then awaits a full refresh.
    /// ShowYearInsightsView uses it to reach the years view model.
    /// </summary>
    private async Task<YearsPageUserControl> YearsPageAsync()
    {
        if (_yearsPage is null)
        {
            _yearsPage = new YearsPageUserControl();
            InternalViewCreated(_yearsPage);

            await _yearsPage.GlobalRefreshAsync();
        }

        return _yearsPage;
    }

    /// <summary>
    /// Statistics pages are created on first use without any event subscription.
    /// </summary>
    private StatisticsUserControl StatisticsPage =>
        _statisticsPage ??= new StatisticsUserControl();

    private TopStatisticsUserControl TopStatisticsPage =>
        _topStatisticsPage ??= new TopStatisticsUserControl();

    /// <summary>
    /// Lazy search results page. ShowSearchResultsView publishes the search events after showing
    /// it, so it must exist and be subscribed before those events are sent.
    /// </summary>
    private SearchResultsUserControl SearchResultsPage_
    {
        get
        {
            if (_searchResultsPage is null)
            {
                _searchResultsPage = new SearchResultsUserControl();
                InternalViewCreated(_searchResultsPage);
            }

            return _searchResultsPage;
        }
    }

    /// <summary>
    /// Lazy theatre mode page. OnAppClosing stores its width only if it has been created.
    /// </summary>
    private TheatreModeUserControl TheatrePage
    {
        get
        {
            if (_theatreModePage is null)
            {
                _theatreModePage = new TheatreModeUserControl();
                InternalViewCreated(_theatreModePage);
            }

            return _theatreModePage;
        }
    }

    /// <summary>
    /// Lazy similar artists page. Its data comes from Refresh in ShowSimilarArtists before each
    /// display.
    /// </summary>
    private SimilarArtistsUserControl SimilarArtistsPage_
    {
        get
        {
            if (_similarArtistsPage is null)
            {
                _similarArtistsPage = new SimilarArtistsUserControl();
            }

            return _similarArtistsPage;
        }
    }

    /// <summary>
    /// Lazy similar albums page, subscribed to events on creation. ShowSimilarAlbums refreshes it
    /// with the request's id before each display.
    /// </summary>
    private SimilarAlbumsUserControl SimilarAlbumsPage_
    {
        get
        {
            if (_similarAlbumsPage is null)
            {
                _similarAlbumsPage = new SimilarAlbumsUserControl();
                InternalViewCreated(_similarAlbumsPage);
            }

            return _similarAlbumsPage;
        }
    }

    /// <summary>
    /// Plain cached insights pages. Genre, year, track and country insights get a view model in
    /// their Show methods. Album, artist and label insights are shown as they are.
    /// </summary>
    private AlbumInsightsPage AlbumInsightsPage_ =>
        _albumInsightsPage ??= new AlbumInsightsPage();

    private ArtistInsightsPage ArtistInsightsPage_ =>
        _artistInsightsPage ??= new ArtistInsightsPage();

    private LabelInsightsPage LabelInsightsPage_ =>
        _labelInsightsPage ??= new LabelInsightsPage();

    private GenreInsightsPage GenreInsightsPage_ =>
        _genreInsightsPage ??= new GenreInsightsPage();

    private YearInsightsPage YearInsightsPage_ =>
        _yearInsightsPage ??= new YearInsightsPage();

    private TrackInsightsPage TrackInsightsPage_ =>
        _trackInsightsPage ??= new TrackInsightsPage();

    private CountryInsightsPage CountryInsightsPage_ =>
        _countryInsightsPage ??= new CountryInsightsPage();

    private CountryInsightPage CountryInsightPage_ =>
        _countryInsightPage ??= new CountryInsightPage();

    /// <summary>
    /// True for the eight insights view types, the same set that GetInsightsOriginatingViewType
    /// maps to a stored field.
    /// </summary>
    private static bool IsInsightsViewType(ViewTypes viewType) => 
            viewType is 
                ViewTypes.AlbumInsights or 
                ViewTypes.ArtistInsights or 
                ViewTypes.LabelInsights or 
                ViewTypes.GenreInsights or 
                ViewTypes.CountryInsights or 
                ViewTypes.CountryInsight or 
                ViewTypes.YearInsights or 
                ViewTypes.TrackInsights;

    /// <summary>
    /// Returns the stored originating view for an insights view type and null for every other type,
    /// so NavigationEvent.OriginatingPage is only set when an insights page becomes active. A field
    /// that was never assigned returns the default ViewTypes value.
    /// </summary>
    private ViewTypes? GetInsightsOriginatingViewType(ViewTypes viewType)
    {
        return viewType switch
        {
            ViewTypes.AlbumInsights => _albumInsightsOriginatingViewType,
            ViewTypes.ArtistInsights => _artistInsightsOriginatingViewType,
            ViewTypes.LabelInsights => _labelInsightsOriginatingViewType,
            ViewTypes.GenreInsights => _genreInsightsOriginatingViewType,
            ViewTypes.CountryInsights => _countryInsightsOriginatingViewType,
            ViewTypes.CountryInsight => _countryInsightOriginatingViewType,
            ViewTypes.YearInsights => _yearInsightsOriginatingViewType,
            ViewTypes.TrackInsights => _trackInsightsOriginatingViewType,
            _ => null
        };
    }

    #endregion

    #region Private helpers
    
    /// <summary>
    /// Performs the actual page swap. Every change of hosted content goes through here, and the
    /// Show methods do their page preparation before calling it.
    /// </summary>
    private void GenericChangeView(
        ViewTypes viewType,
        NavigationRequest request,
        object contentPage)
    {
        // Without the running App instance it returns at once: no active view change, no unload,
        // no history entry and no event.
        if (Application.Current is not App app) 
            return;

        // Captured before the overwrite below, so the NavigationEvent can report the page the user
        // left.
        var previousPage = GlobalViewStates.ActiveViewType;

        // Set before unloading and swapping, so code that reads ActiveViewType during
        // UnloadContent already sees the new page type.
        GlobalViewStates.ActiveViewType = viewType;

        // Unloads the outgoing page's content. The page object itself stays cached and can be
        // shown again later.
        UnloadCurrentContent();

        _enableNavigationButtons?.Invoke(false);

        // Only requests with AddToHistory add a stack entry. The visualisation and theatre
        // requests built in this class pass false, so those views never appear in history.
        if (request.AddToHistory)
        {
            var args = request.ToNavigationArguments();
            _navigationStack.Add(args);
        }

        // A page that does not implement IActiveVm sets ActiveVm to null instead of leaving the
        // previous page's value in place.
        app.ActiveVm = contentPage as IActiveVm;
        _contentHost!.Content = contentPage;

        _enableNavigationButtons?.Invoke(true);

        // Published without awaiting, so subscribers may still be running when the method returns.
        // Nothing here depends on their results.
        _eventAggregator.PublishAsync(
            new NavigationEvent
            {
                PreviousPage = previousPage,
                NewPage = viewType,
                Request = request,
                OriginatingPage = GetInsightsOriginatingViewType(viewType)
            }
        );
    }

    /// <summary>
    /// Does nothing when there is no host or the host is empty, as on the very first navigation.
    /// </summary>
    private void UnloadCurrentContent()
    {
        if (_contentHost?.Content == null)
            return;

        // Invoke blocks until UnloadContent has finished. The cast means every page hosted here
        // must implement IContentUnloader, otherwise an InvalidCastException reaches
        // NavigateAsync's catch.
        _contentHost.Dispatcher?.Invoke(() =>
        {
            // UnloadContent must run on UI thread because it touches UI/WPF objects
            ((IContentUnloader)_contentHost.Content).UnloadContent();
        });
    }

    /// <summary>
    /// One place for the event subscription that most lazily created pages get when they are
    /// created.
    /// </summary>
    private static void InternalViewCreated(IEventAwareControl control)
    {
        control.SubscribeToEvents();
    }

    #endregion

    #region Per-page show implementations

    /// <summary>
    /// If the explorer is already active, a non-empty path expands the library tree in place, with
    /// no view change and no history entry. Otherwise the path is stored on the page as
    /// BrowseToPath and the view is swapped in.
    /// </summary>
    private async Task ShowMusicExplorerAsync(NavigationRequest request)
    {
        // Access check first. If the tool may not start, the current view stays as it is.
        if (!GeneralAppHelpers.CanStartTool(AccessToolTypes.MusicExplorer))
            return;

        string browseToPath = request.StringData ?? string.Empty;

        if (GlobalViewStates.ActiveViewType == ViewTypes.MusicExplorer)
        {
            if (!string.IsNullOrEmpty(browseToPath))
            {
                // The trailing backslash is stripped only for the in-place expand. BrowseToPath
                // further down receives the path unchanged.
                string pathExpanded = FileSystemHelper.ExcludeTrailingBackslash(browseToPath);
                var page = await NewMusicExplorerPage();
                await page.ExpandLibraryAsync(pathExpanded);
            }

            return;
        }

        var explorerView = await NewMusicExplorerPage();

        if (!string.IsNullOrEmpty(browseToPath))
        {
            explorerView.BrowseToPath = browseToPath;
        }

        GenericChangeView(ViewTypes.MusicExplorer, request, explorerView);
    }

    /// <summary>
    /// Selecting My Computer again while it is active is a no-op, so it is not unloaded and
    /// reloaded.
    /// </summary>
    private void ShowMyComputerView(NavigationRequest request)
    {
        if (!GeneralAppHelpers.CanStartTool(AccessToolTypes.MyComputerView))
            return;

        if (GlobalViewStates.ActiveViewType == ViewTypes.MyComputerView)
            return;

        GenericChangeView(ViewTypes.MyComputerView, request, MyComputerPage);
    }

    /// <summary>
    /// With NoRefresh, the cached page is marked as loaded and shown with its filter untouched. A
    /// normal request shows the page and then applies the request's filter arguments. Both paths
    /// skip the swap when Albums is already active.
    /// </summary>
    private void ShowAlbumsView(NavigationRequest request)
    {
        if (!GeneralAppHelpers.CanStartTool(AccessToolTypes.ReleasesView)) 
            return;
        
        if (request.NoRefresh)
        {
            if (GlobalViewStates.ActiveViewType == ViewTypes.Albums) 
                return;

            // Marking the page loaded before the swap lets it keep its existing data instead of
            // reloading when it is hosted.
            AlbumViewPage.MarkViewLoaded();
            GenericChangeView(ViewTypes.Albums, request, AlbumViewPage);

            return;
        }

        if (GlobalViewStates.ActiveViewType == ViewTypes.Albums) 
            return;

        GenericChangeView(ViewTypes.Albums, request, AlbumViewPage);

        // Runs after the swap, so the album page is already hosted when the filter is reset or
        // set.
        PerformAlbumFiltering(request.FilterArguments);
    }

    /// <summary>
    /// The album is loaded into the page before the swap, with a global flag set around the load.
    /// The page is shown even if loading throws, after the error is logged.
    /// </summary>
    private async Task ShowAlbumDetails(NavigationRequest request)
    {
        var page = AlbumDetailsPage;
        try
        {
            // The flag is cleared on both the success and the failure path, so an exception from
            // AlbumSelected cannot leave it set.
            HeliumGlobal.Instance.ChangeToAlbumDetails = true;

            await page.AlbumSelected(request.Data);

            HeliumGlobal.Instance.ChangeToAlbumDetails = false;
        }
        catch (Exception exc)
        {
            _log.Error("Error changing to AlbumDetails: " + exc.Message + ", st:" + exc.StackTrace);
            HeliumGlobal.Instance.ChangeToAlbumDetails = false;
        }

        GenericChangeView(ViewTypes.AlbumDetails, request, page);
    }

    #region Artists

    /// <summary>
    /// Same structure as ShowAlbumsView, but the filter is handled before the swap: only Multiple
    /// filters are applied, and a page that has loaded before gets SoftViewChange instead of a full
    /// reload.
    /// </summary>
    private void ShowArtistsView(NavigationRequest request)
    {
        if (!GeneralAppHelpers.CanStartTool(AccessToolTypes.ArtistsView))
            return;

        if (request.NoRefresh)
        {
            if (GlobalViewStates.ActiveViewType == ViewTypes.Artists)
                return;

            ArtistViewPage.MarkViewLoaded();
            GenericChangeView(ViewTypes.Artists, request, ArtistViewPage);
            return;
        }

        if (GlobalViewStates.ActiveViewType == ViewTypes.Artists)
            return;

        var page = ArtistViewPage;
        // For example, a request with FilterTypes Multiple passes its arguments to SetFilter,
        // while None or any other type leaves the artist page's current filter in place.
        if (request.FilterArguments is { FilterTypes: NavFilterTypes.Multiple })
            ArtistViewPage.SetFilter(request.FilterArguments);

        if (ArtistViewPage.IsViewLoaded)
            ArtistViewPage.SoftViewChange();

        GenericChangeView(ViewTypes.Artists, request, page);
    }

    /// <summary>
    /// The artist is loaded before the swap. If ArtistSelected throws, the swap is skipped and
    /// NavigateAsync reports the error.
    /// </summary>
    private async Task ShowArtistDetails(NavigationRequest request)
    {
        var page = ArtistDetailsPage;
        await page.ArtistSelected(request.Data);

        GenericChangeView(ViewTypes.ArtistDetails, request, page);
    }

    #endregion

    #region Labels

    /// <summary>
    /// Continues only while GeneralAppHelpers.ShowUpgradeVersionDialog is true, and then checks
    /// tool access as well.
    /// </summary>
    private void ShowLabelsView(NavigationRequest request)
    {
        if (!GeneralAppHelpers.ShowUpgradeVersionDialog)
            return;

        if (!GeneralAppHelpers.CanStartTool(AccessToolTypes.LabelsView))
            return;

        if (request.NoRefresh)
        {
            if (GlobalViewStates.ActiveViewType == ViewTypes.Labels)
                return;

            var pageSelected = LabelViewPage;
            // RebindInterfaces runs on both the NoRefresh path and the normal path. NoRefresh also
            // marks the page as loaded so it keeps its data.
            pageSelected.RebindInterfaces();
            pageSelected.MarkViewLoaded();
            GenericChangeView(ViewTypes.Labels, request, pageSelected);

            return;
        }

        if (GlobalViewStates.ActiveViewType == ViewTypes.Labels)
            return;

        var page = LabelViewPage;
        page.RebindInterfaces();

        GenericChangeView(ViewTypes.Labels, request, page);
    }

    /// <summary>
    /// The label id is published after the swap, so the details page is already hosted when it
    /// handles LabelSelectedEvent. There is no active-view check, so asking for another label while
    /// details are shown swaps again and publishes the new id.
    /// </summary>
    private void ShowLabelDetails(NavigationRequest request)
    {
        var page = LabelDetailsPage_;
        GenericChangeView(ViewTypes.LabelDetails, request, page);

        _eventAggregator.PublishAsync(new LabelSelectedEvent
        {
            LabelId = request.Data
        });
    }

    #endregion

    #region Tracks

    /// <summary>
    /// NoRefresh only shows a tracks page that already exists, and drops the request if the page
    /// was never created. The insights filter handler uses this path after it has created the page
    /// itself.
    /// </summary>
    private async Task ShowTracksView(NavigationRequest request)
    {
        if (!GeneralAppHelpers.CanStartTool(AccessToolTypes.TracksView))
            return;

        if (request.NoRefresh)
        {
            if (GlobalViewStates.ActiveViewType == ViewTypes.Tracks)
                return;

            if (_tracksPage is null)
                return;

            _tracksPage.MarkViewLoaded();
            GenericChangeView(ViewTypes.Tracks, request, _tracksPage);
            return;
        }

        if (GlobalViewStates.ActiveViewType == ViewTypes.Tracks)
            return;

        // Creates and initialises the page on the first visit. Later visits get the cached
        // instance.
        var pageSelected = await TracksPageAsync();

        GenericChangeView(ViewTypes.Tracks, request, pageSelected);

        // Filtering after the swap: TrackGenre is forwarded as a GenreSelectedEvent. None reloads
        // the page if it has not loaded yet and then adjusts its filter. Null or any other filter
        // type stops here.
        var filter = request.FilterArguments;
        if (filter == null) 
            return;

        if (filter.FilterTypes == NavFilterTypes.TrackGenre)
        {
            await _eventAggregator.PublishAsync(new GenreSelectedEvent
            {
                Genre = filter.Genre
            });
        }
        else if (filter.FilterTypes == NavFilterTypes.None)
        {
            // _tracksPage is not null here, because TracksPageAsync above has just created or
            // returned it.
            if (!_tracksPage.IsViewLoaded)
                await _tracksPage.RefreshWithFilterAsync();
            await _tracksPage.AdjustFilterForTrackViewsAsync(false);
        }
    }

    /// <summary>
    /// Always swaps in the track details page, then publishes TrackSelectedEvent synchronously with
    /// the request's Data as the track id, so subscribers have run before this method returns.
    /// </summary>
    private void ShowTrackDetails(NavigationRequest request)
    {
        var page = TrackDetailsPage_;
        GenericChangeView(
            ViewTypes.TrackDetails,
            request,
            page);

        _eventAggregator.Publish(new TrackSelectedEvent
        {
            DetailId = request.Data
        });
    }
    
    #endregion

    #region Playlists

    /// <summary>
    /// Access check, then a no-op if Playlists is already active. Otherwise it shows the cached or
    /// newly created playlists page.
    /// </summary>
    private void ShowPlaylistsView(NavigationRequest request)
    {
        if (!GeneralAppHelpers.CanStartTool(AccessToolTypes.PlaylistsView))
            return;

        if (GlobalViewStates.ActiveViewType == ViewTypes.Playlists)
            return;

        GenericChangeView(ViewTypes.Playlists, request, PlaylistsPage);
    }

    #endregion

    #region Genres

    /// <summary>
    /// Needs both the ShowUpgradeVersionDialog flag and tool access. It sets the genre to load from
    /// StringData, or an empty string when there is none, before the swap.
    /// </summary>
    private async Task ShowGenresView(NavigationRequest request)
    {
        if (!GeneralAppHelpers.ShowUpgradeVersionDialog)
            return;

        if (!GeneralAppHelpers.CanStartTool(AccessToolTypes.GenresView))
            return;

        if (GlobalViewStates.ActiveViewType == ViewTypes.Genres)
            return;

        var page = await GenrePageAsync();
        page.LoadGenre = request.StringData ?? string.Empty;
        
        GenericChangeView(ViewTypes.Genres, request, page);
    }

    #endregion

    #region Years

    /// <summary>
    /// Same guards as genres. The request's numeric Data becomes the year to load before the swap.
    /// </summary>
    private async Task ShowYearsView(NavigationRequest request)
    {
        if (!GeneralAppHelpers.ShowUpgradeVersionDialog)
            return;

        if (!GeneralAppHelpers.CanStartTool(AccessToolTypes.YearsView))
            return;

        if (GlobalViewStates.ActiveViewType == ViewTypes.Years)
            return;

        var page = await YearsPageAsync();
        page.LoadYear = request.Data;

        GenericChangeView(ViewTypes.Years, request, page);
    }

    #endregion

    #region Statistics

    /// <summary>
    /// Same guards as genres and years, then a no-op if the statistics view is already active.
    /// </summary>
    private void ShowStatisticsView(NavigationRequest request)
    {
        if (!GeneralAppHelpers.ShowUpgradeVersionDialog)
            return;

        if (!GeneralAppHelpers.CanStartTool(AccessToolTypes.StatisticsView))
            return;

        if (GlobalViewStates.ActiveViewType == ViewTypes.Statistics)
            return;

        GenericChangeView(ViewTypes.Statistics, request, StatisticsPage);
    }

    /// <summary>
    /// Casts the request's integer Data to TopStatisticsTypes and sets it before showing. There is
    /// no active-view check, so a new type can be set and shown while the page is already visible.
    /// </summary>
    private void ShowTopStatisticsView(NavigationRequest request)
    {
        var statType = (TopStatisticsTypes)request.Data;
        TopStatisticsPage.StatisticTypes = statType;

        GenericChangeView(ViewTypes.Statistics, request, TopStatisticsPage);
    }

    #endregion

    #region Misc views

    /// <summary>
    /// Creates the page if needed. It is refreshed only when the request carries a date, so without
    /// one it shows whatever it last loaded.
    /// </summary>
    private void ShowPlayedThisDay(NavigationRequest request)
    {
        _playedThisDayPage ??= new PlayedThisDayUserControl();

        if (request.Date.HasValue)
            _playedThisDayPage.Refresh(request.Date.Value);

        GenericChangeView(ViewTypes.PlayedOnThisDay, request, _playedThisDayPage);
    }

    /// <summary>
    /// Without search text, the view is only shown, and not again if it is already active. With
    /// text, the view is always shown and the search is published: a request Data of 1 sends the
    /// advanced event, and any other value, 0 included, sends the plain one.
    /// </summary>
    private void ShowSearchResultsView(NavigationRequest request)
    {
        if (!GeneralAppHelpers.CanStartTool(AccessToolTypes.SearchView))
            return;

        var data = request.StringData;
        var tab = request.SubPage;

        if (string.IsNullOrEmpty(data))
        {
            if (GlobalViewStates.ActiveViewType == ViewTypes.SearchResults)
                return;

            GenericChangeView(ViewTypes.SearchResults, request, SearchResultsPage_);
        }
        else
        {
            GenericChangeView(
                ViewTypes.SearchResults,
                request,
                SearchResultsPage_);

            if (request.Data == 1)
            {
                _eventAggregator.PublishAsync(new ShowSearchResultsAdvancedEvent
                {
                    SearchArg = data,
                    Tab = tab
                });
            }
            else
            {
                _eventAggregator.PublishAsync(new ShowSearchResultsEvent
                {
                    SearchArg = data,
                    Tab = tab
                });
            }
        }
    }

    /// <summary>
    /// No access check here. The play queue is shown unless it is already the active view.
    /// </summary>
    private void ShowPlayQueueView(NavigationRequest request)
    {
        if (GlobalViewStates.ActiveViewType == ViewTypes.PlayQueue)
            return;

        GenericChangeView(ViewTypes.PlayQueue, request, PlayQueuePage);
    }

    /// <summary>
    /// Refreshes the page from the request's id, artist and relation type before the swap. A failed
    /// refresh skips the swap.
    /// </summary>
    private async Task ShowSimilarArtists(NavigationRequest request)
    {
        var page = SimilarArtistsPage_;
        await
            page.Refresh(
                request.Data,
                request.Artist,
                request.RelationType);

        GenericChangeView(ViewTypes.SimilarArtists, request, page);
    }

    /// <summary>
    /// Loads similar-album data for the request's id, then swaps the page in.
    /// </summary>
    private async Task ShowSimilarAlbums(NavigationRequest request)
    {
        var page = SimilarAlbumsPage_;
        await page.RefreshSimilarData(request.Data);
        GenericChangeView(ViewTypes.SimilarAlbums, request, page);
    }
    #endregion

    #region Insights views

    /// <summary>
    /// Each insights Show method records where the user came from only for history-adding requests,
    /// then swaps in the cached insights page.
    /// </summary>
    private void ShowAlbumInsightsView(NavigationRequest request)
    {
        if (GlobalViewStates.ActiveViewType == ViewTypes.AlbumInsights)
            return;

        // This must run before GenericChangeView, which overwrites ActiveViewType with the
        // insights type.
        if (request.AddToHistory)
            _albumInsightsOriginatingViewType = GlobalViewStates.ActiveViewType;
        GenericChangeView(ViewTypes.AlbumInsights, request, AlbumInsightsPage_);
    }

    private void ShowArtistInsightsView(NavigationRequest request)
    {
        if (GlobalViewStates.ActiveViewType == ViewTypes.ArtistInsights)
            return;

        if (request.AddToHistory)
            _artistInsightsOriginatingViewType = GlobalViewStates.ActiveViewType;
        GenericChangeView(ViewTypes.ArtistInsights, request, ArtistInsightsPage_);
    }

    private void ShowLabelInsightsView(NavigationRequest request)
    {
        if (GlobalViewStates.ActiveViewType == ViewTypes.LabelInsights)
            return;

        if (request.AddToHistory)
            _labelInsightsOriginatingViewType = GlobalViewStates.ActiveViewType;
        GenericChangeView(ViewTypes.LabelInsights, request, LabelInsightsPage_);
    }

    private async Task ShowGenreInsightsView(NavigationRequest request)
    {
        if (GlobalViewStates.ActiveViewType == ViewTypes.GenreInsights)
            return;

        if (request.AddToHistory)
            _genreInsightsOriginatingViewType = GlobalViewStates.ActiveViewType;

        // Uses the genre page's view model, creating and refreshing the genre page first if
        // needed, so the insights show the same data as the genre view.
        var genrePage = await GenrePageAsync();
        GenreInsightsPage_.SetViewModel(genrePage.Vm);

        GenericChangeView(ViewTypes.GenreInsights, request, GenreInsightsPage_);
    }

    private async Task ShowCountryInsightsView(NavigationRequest request)
    {
        if (GlobalViewStates.ActiveViewType == ViewTypes.CountryInsights)
            return;

        if (request.AddToHistory)
            _countryInsightsOriginatingViewType = GlobalViewStates.ActiveViewType;

        // A view model is resolved on every visit and set on the page before the swap.
        var vm = ServiceLocator.Instance.Resolve<CountryInsightsVm>();
        CountryInsightsPage_.SetViewModel(vm);

        GenericChangeView(ViewTypes.CountryInsights, request, CountryInsightsPage_);
    }

    private async Task ShowCountryInsightView(NavigationRequest request)
    {
        // A repeat visit is skipped only when the page's DataContext is a CountryInsightVm for the
        // same country name. A different country while this view is active resolves and loads a
        // new view model.
        if (GlobalViewStates.ActiveViewType == ViewTypes.CountryInsight)
        {
            var existingVm = CountryInsightPage_.DataContext as CountryInsightVm;
            if (existingVm is not null && existingVm.CountryName == request.StringData)
                return;
        }

        if (request.AddToHistory)
            _countryInsightOriginatingViewType = GlobalViewStates.ActiveViewType;

        var vm = ServiceLocator.Instance.Resolve<CountryInsightVm>();
        CountryInsightPage_.SetViewModel(vm);

        // StringData must hold the country name. The insights finish loading before the page is
        // swapped in.
        await vm.LoadInsightsAsync(request.StringData!);

        GenericChangeView(ViewTypes.CountryInsight, request, CountryInsightPage_);
    }

    private async Task ShowYearInsightsView(NavigationRequest request)
    {
        if (GlobalViewStates.ActiveViewType == ViewTypes.YearInsights)
            return;

        if (request.AddToHistory)
            _yearInsightsOriginatingViewType = GlobalViewStates.ActiveViewType;

        // Uses the years page's view model, creating and refreshing the years page first if
        // needed.
        var yearsPage = await YearsPageAsync();
        YearInsightsPage_.SetViewModel(yearsPage.Vm);

        GenericChangeView(ViewTypes.YearInsights, request, YearInsightsPage_);
    }

    
    private async Task ShowTrackInsightsView(NavigationRequest request)
    {
        if (GlobalViewStates.ActiveViewType == ViewTypes.TrackInsights)
            return;

        if (request.AddToHistory)
            _trackInsightsOriginatingViewType = GlobalViewStates.ActiveViewType;

        // Uses the stored view model if there is one. Only on first use does it ask the tracks
        // page to prepare insights, then caches the result for later visits.
        var vm = _lastTrackInsightsVm;

        if (vm is null)
        {
            var tracksPage = await TracksPageAsync();
            tracksPage.PrepareInsights();
            vm = tracksPage.InsightsVm;
            _lastTrackInsightsVm = vm;
        }

        TrackInsightsPage_.SetViewModel(vm);

        GenericChangeView(ViewTypes.TrackInsights, request, TrackInsightsPage_);
    }
    #endregion

    #region Theatre / visualisation

    /// <summary>
    /// Needs SetShaderPage to have been called. It initialises the shader, switches it to full mode
    /// and activates it before the swap. The request sent down is built here with AddToHistory
    /// false, so the visualisation never enters history.
    /// </summary>
    private void ShowVisualizationsView()
    {
        if (GlobalViewStates.ActiveViewType == ViewTypes.Visualizations)
            return;

        if (_shaderPage is null)
            return;

        _shaderPage.InitControl();
        _shaderPage.SetMiniMode(false);
        _shaderPage.SetActive(true);

        GenericChangeView(
            ViewTypes.Visualizations,
            new NavigationRequest
            {
                Page = NavPageType.Visualizations,
                AddToHistory = false
            },
            _shaderPage);
    }

    /// <summary>
    /// Shows the theatre page through a request built here without history, unless the theatre view
    /// is already active.
    /// </summary>
    private void ShowTheatreModeView()
    {
        if (GlobalViewStates.ActiveViewType == ViewTypes.TheaterView)
            return;

        GenericChangeView(
            ViewTypes.TheaterView,
            new NavigationRequest
            {
                Page = NavPageType.Theatre,
                AddToHistory = false
            },
            TheatrePage);
    }

    #endregion 
    
    #endregion

    #region Filter forwarding

    /// <summary>
    /// Null arguments leave the album page's current filter as it is.
    /// </summary>
    private void PerformAlbumFiltering(NavFilterArguments? filterArgs)
    {
        if (filterArgs is null)
            return;

        // Year and release-type filters reset the page filter and then publish the selection. Both
        // steps are queued on the dispatcher, so they run after the current swap has finished.
        if (filterArgs.FilterTypes == NavFilterTypes.AlbumReleaseYear)
        {
            RunOnUiAsync(async () =>
            {
                await AlbumViewPage.ResetFilterAsync();
                
                await _eventAggregator.PublishAsync(new YearSelectedEvent
                {
                    Year = filterArgs.ReleaseYear
                });
            });
        }
        else if (filterArgs.FilterTypes == NavFilterTypes.AlbumReleaseType)
        {
            RunOnUiAsync(async () =>
            {
                await AlbumViewPage.ResetFilterAsync();

                await _eventAggregator.PublishAsync(new ReleaseTypeSelectedEvent
                {
                    ReleaseType = filterArgs.ReleaseType
                });
            });
        }
        else if (filterArgs.FilterTypes == NavFilterTypes.Multiple)
        {
            // Multiple filters are set directly on the page, without a reset and without an event.
            AlbumViewPage.SetFilter(filterArgs);
        }
        else if (filterArgs.FilterTypes == NavFilterTypes.None && AlbumViewPage.IsViewLoaded)
        {
            // None with a page that has loaded before does a soft change, so the page is not fully
            // reloaded.
            AlbumViewPage.SoftViewChange();
        }
    }

    /// <summary>
    /// Queues the work on the dispatcher without waiting for it. Exceptions inside the action are
    /// logged as warnings, and the continuation logs a fault of the dispatcher operation itself.
    /// </summary>
    private void RunOnUiAsync(Func<Task> action)
    {
        Application.Current.Dispatcher.InvokeAsync(async () =>
            {
                try
                {
                    await action();
                }
                catch (Exception ex)
                {
                    _log.Warning($"PerformAlbumFiltering failed: {ex}");
                }
            })
            .Task
            .ContinueWith(t =>
            {
                if (t.IsFaulted && t.Exception is not null)
                    _log.Warning(
                        $"Dispatcher operation failed: {t.Exception.Flatten()}");
            },
            TaskContinuationOptions.ExecuteSynchronously);
    }

    #endregion

    #region Event handlers

    /// <summary>
    /// Handles filtering on tracks insights.
    /// </summary>
    /// <param name="data"></param>
    private async Task OnTrackInsightsFilterEvent(TrackInsightsFilterEvent data)
    {
        // Gets or creates the tracks page and gives it the pending filter and source view model
        // before navigating, so the filter is in place when the page is shown through the
        // NoRefresh path.
        var vm = await TracksPageAsync();
        vm.SetPendingInsightsFilter(data.Filter, data.SourceVm);

        // NoRefresh makes ShowTracksView re-show the page without its own filter handling, and
        // AddToHistory lets the user come back to the insights view.
        await NavigateAsync(new NavigationRequest
        {
            Page = NavPageType.Tracks,
            NoRefresh = true,
            AddToHistory = true
        });
    }

    /// <summary>
    /// Handles navigation to the Played This Day page.
    /// </summary>
    /// <param name="data"></param>
    private void OnPlayedThisDay(PlayedThisDayEvent data)
    {
        // Makes sure the page exists. Navigation happens only when the event carries a timestamp,
        // which becomes the request's Date.
        _playedThisDayPage ??= new PlayedThisDayUserControl();

        if (data.Timestamp.HasValue)
            NavigateAsync(new NavigationRequest
            {
                Page = NavPageType.PlayedThisDay,
                Date = data.Timestamp
            });
    }

    #endregion
    
    #region Active view abstraction

    /// <summary>
    /// Maps the active view type to its cached page. Insights, statistics, track details, similar
    /// items, played-this-day, theatre and visualisation have no entry and return null, as does a
    /// mapped page that has not been created yet.
    /// </summary>
    private IActiveView? GetActiveView()
    {
        return GlobalViewStates.ActiveViewType switch
        {
            ViewTypes.MusicExplorer => _newMusicExplorerPage,
            ViewTypes.AlbumDetails => _albumDetailsPage,
            ViewTypes.Tracks => _tracksPage,
            ViewTypes.Playlists => _playlistsPage,
            ViewTypes.ArtistDetails => _artistDetailsPage,
            ViewTypes.Albums => _albumView,
            ViewTypes.Labels => _labelsViewPage,
            ViewTypes.LabelDetails => _labelDetailsPage,
            ViewTypes.Genres => _genrePage,
            ViewTypes.Years => _yearsPage,
            ViewTypes.SearchResults => _searchResultsPage,
            ViewTypes.PlayQueue => _playQueue,
            ViewTypes.Artists => _artistsViewPage,
            ViewTypes.MyComputerView => _myComputerPage,
            _ => null
        };
    }
    #endregion
    
    #region App lifecycle

    /// <summary>
    /// Saves state when the application is closing.
    /// </summary>
    public void OnAppClosing()
    {
        // Saves layout and filter state for each page that exists. Pages that were never created
        // are skipped by the null-conditional calls.
        _theatreModePage?.StoreRsbWidth();

        _artistsViewPage?.SaveSplitterHeight();
        _labelsViewPage?.SaveSplitterHeight();

        _albumView?.SaveQuickFilter();
        _artistsViewPage?.SaveQuickFilter();
        _labelsViewPage?.SaveQuickFilter();
        _tracksPage?.SaveQuickFilter();

        _myComputerPage?.UnloadContent();

        // Explorer state is saved only when the explorer is the active view at closing time.
        if (GlobalViewStates.ActiveViewType == ViewTypes.MusicExplorer)
            _newMusicExplorerPage?.SaveState();

        _albumView?.SaveLsbSize();
        _artistsViewPage?.SaveLsbSize();
    }

    #endregion
    
    #region Library refresh

    /// <summary>
    /// Refreshes the active view after a library update.
    /// </summary>
    public async Task GenericViewRefreshAsync()
    {
        // Every existing list page is flagged as needing a refresh on the UI thread. Only the
        // active page is rebuilt right away below, and the flagged pages act on their flags
        // themselves.
        GeneralAppHelpers.InvokeOnUiThread(() =>
        {
            _albumView?.SetNeedsRefresh();
            _artistsViewPage?.SetNeedsRefresh();
            _tracksPage?.SetNeedsRefresh();
            _yearsPage?.SetNeedsRefresh();
        });

        // Handles only the active view type. Other types, including insights and statistics, rely
        // on the flags set above.
        switch (GlobalViewStates.ActiveViewType)
        {
            case ViewTypes.Albums:
                if (_albumView is not null)
                {
                    try
                    {
                        // A failed album rebind is logged as a warning and not rethrown, so a
                        // library update never fails because of the album view.
                        await _albumView.Rebind();
                    }
                    catch (Exception ex)
                    {
                        _log.Warning($"Error updating albums from event: {ex.Message}");
                    }
                }
                break;

            case ViewTypes.AlbumDetails:
                _albumDetailsPage?.Refresh();
                break;

            case ViewTypes.Artists:
                if (_artistsViewPage is not null)
                {
                    GeneralAppHelpers.CurrentDispatcher.Invoke(async () =>
                    {
                        await _artistsViewPage.Rebind();
                    });
                }
                break;

            case ViewTypes.ArtistDetails:
                if (_artistDetailsPage is not null)
                {
                    GeneralAppHelpers.CurrentDispatcher.Invoke(async () =>
                    {
                        await _artistDetailsPage.Rebind();
                    });
                }
                break;

            case ViewTypes.Labels:
                if (_labelsViewPage is not null)
                    await _labelsViewPage.Rebind();
                break;

            case ViewTypes.LabelDetails:
                _labelDetailsPage?.Rebind();
                break;

            case ViewTypes.Tracks:
                // The active tracks page does a hard data refresh instead of a rebind.
                if (_tracksPage is not null)
                    await _tracksPage.RefreshDataHard();
                break;

            case ViewTypes.Genres:
                if (_genrePage is not null)
                    await _genrePage.RefreshAsync();
                break;

            case ViewTypes.Years:
                _yearsPage?.RefreshAsync();
                break;

            case ViewTypes.MusicExplorer:
                // The explorer refresh runs through the dispatcher, and the null check runs inside
                // the callback.
                await Application.Current.Dispatcher.InvokeAsync(async () =>
                {
                    if (_newMusicExplorerPage is not null)
                        await _newMusicExplorerPage.Refresh();
                });
                break;
        }
    }

    #endregion

    #region Song / track change

    /// <summary>
    /// Refreshes track data when the current song changes.
    /// </summary>
    public void OnSongChanged()
    {
        // Both pages rebind with their flags set to true, whichever view is active. Pages not
        // created yet are skipped.
        _albumDetailsPage?.Rebind(true);
        _tracksPage?.Rebind(true, true);
    }

    #endregion

    #region Favourite track change

    /// <summary>
    /// Refreshes views when a favourite track changes.
    /// </summary>
    public async Task HandleFavouriteTrackChangedAsync()
    {
        // A failed album rebind is logged and does not stop the artist rebind below.
        if (_albumView is not null)
        {
            try
            {
                await _albumView.Rebind();
            }
            catch (Exception ex)
            {
                _log.Warning($"Error rebinding albums after favourite change: {ex.Message}");
            }
        }

        if (_artistsViewPage is not null)
        {
            GeneralAppHelpers.CurrentDispatcher.Invoke(async () =>
            {
                await _artistsViewPage.Rebind();
            });
        }
    }

    #endregion

    #region Stored album ID

    /// <summary>
    /// Stores the album ID if the album view is active.
    /// </summary>
    public void StoreAlbumIdIfActive()
    {
        // The album id is stored only while the album list is the active view. Otherwise nothing
        // is stored.
        if (GlobalViewStates.ActiveViewType == ViewTypes.Albums)
            _albumView?.StoreAlbumId();
    }

    #endregion

    #region View capabilities

    /// <summary>
    /// Indicates whether the album view supports quick editing.
    /// </summary>
    public bool AlbumViewSupportsQuickEditor =>
        _albumView is not null && _albumView.SupportsQuickEditor;

    /// <summary>
    /// Indicates whether the artist view supports quick editing.
    /// </summary>
    public bool ArtistViewSupportsQuickEditor =>
        _artistsViewPage is not null && _artistsViewPage.SupportsQuickEditor;

    #endregion
    
    #region Playlist actions
    /// <summary>
    /// Null when the playlists page has never been created.
    /// </summary>
    public object? SelectedPlaylistItem => _playlistsPage?.SelectedItem;
    public void InvokeArtistEditor()
    {
        _artistsViewPage?.InvokeArtistEditor();
    }
    
    public void UpdateDefaultPlaylist()
    {
        _playlistsPage?.UpdateDefaultPlaylist();
    }
    #endregion
    
    #region Search results

    /// <summary>
    /// Shows search results from the search window and publishes the event.
    /// </summary>
    public async Task ShowSearchResultsFromSearchAsync(string searchArg, int tab, bool addToHistory)
    {
        // Navigates first, then publishes ShowSearchResultsEvent with the same text and tab once
        // the navigation call returns.
        await NavigateAsync(new NavigationRequest
        {
            Page = NavPageType.SearchResult,
            StringData = searchArg,
            SubPage = tab,
            AddToHistory = addToHistory
        });

        await _eventAggregator.PublishAsync(new ShowSearchResultsEvent
        {
            SearchArg = searchArg,
            Tab = tab
        });
    }

    #endregion
    
    #region Pre-create internal pages
    /// <summary>
    /// Explicitly creates internal pages before usage.
    /// Required because implicit page creation caused race conditions
    /// (views disappearing after rebinding).
    /// </summary>
    public void EnsureAlbumViewCreated() => _ = AlbumViewPage;
    /// <summary>
    /// Reading the accessor forces creation and event subscription without showing the page or
    /// changing the active view.
    /// </summary>
    public void EnsureArtistViewCreated() => _ = ArtistViewPage;
    public void EnsureLabelViewCreated() => _ = LabelViewPage;
    #endregion
}
