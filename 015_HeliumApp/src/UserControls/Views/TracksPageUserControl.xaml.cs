/*
 * Hosts one track list that can be shown as a grid of tracks, as albums or cards, as album
 * details, as artists, or replaced by a web radio channel panel, with all of them fed from a
 * single TracksVm. User input changes filter state on the view model: the search box (debounced by
 * a timer), the rating control, the advanced filter control and the content filter. A per-mode
 * refresh path then pushes the result into whichever child view is visible, and album, artist and
 * album-details views are usually built from the grid's filtered tracks, falling back to all
 * tracks. Event-aggregator handlers patch single tracks (bpm, rating, play count, favourite) and
 * rebind the grid. The constructor wires the view model, SubscribeToEvents must be called
 * separately, and BindEventsAndActions runs on the first Loaded; the search box is debounced only
 * after that Loaded, because it creates the filter timer.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Interfaces.Models;
using Helium.App.Classes;
using Helium.App.Classes.BassHelpers;
using Helium.App.Dal;
using Helium.App.Dal.Interfaces;
using Helium.App.Dialogs;
using Helium.App.Features.AlbumDetailsOptions;
using Helium.App.Helpers;
using Helium.App.Infrastructure;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Commands;
using Helium.App.Infrastructure.Events;
using Helium.App.Infrastructure.Interfaces;
using Helium.App.Models;
using Helium.App.Models.Helpers;
using Helium.App.Models.Types;
using Helium.App.ViewModels;
using Helium.Business.Interfaces;
using Microsoft.Web.WebView2.Core;
using Telerik.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Data;
using Helium.Core.Utils;
using Helium.Models;


namespace Helium.App.UserControls.Views;

public partial class TracksPageUserControl : ITracksPage, IMusicExplorerTrackList, IActiveView, IRefresh, ISelectFile,
    IStatusbar, IContentUnloader, IEventAwareControl
{
    /// <summary>
    /// Read only to find the currently playing track when album details need a rating or favourite
    /// update.
    /// </summary>
    private readonly IBassPlayer _player;

    /// <summary>
    /// Set by HideFilter and cleared by ShowFilter; while set, HideShowFilter keeps the advanced
    /// filter and its apply button collapsed whatever ShowAdvancedFilters says.
    /// </summary>
    private bool _filterForceHidden;

    /// <summary>
    /// True once this page's track list has been filled, by the Loaded handler, InitViewAsync,
    /// UpdateItemSource or MarkViewLoaded. SetNeedsRefresh clears it so the next Loaded takes the
    /// full path and can reload. The Loaded fast path requires it.
    /// </summary>
    private bool _isLoaded;

    /// <summary>
    /// Guards BindFilterControlEvents, so the advanced filter's handlers are attached and its saved
    /// filter file is loaded only once.
    /// </summary>
    private bool _filterControlInitiated;
    private bool _eventsAndActionsBound;
    /// <summary>
    /// Set whenever a filter is applied while albums/cards or artists are shown. ShowTrackDetails
    /// then reruns the track filter once and clears both flags, so the grid catches up with filter
    /// changes made in another view.
    /// </summary>
    private bool _filterIsDirty;
    private bool _artistFilterIsDirty;

    /// <summary>
    /// Stored by SetPendingInsightsFilter and consumed at the end of the Loaded handler by
    /// ApplyPendingInsightsFilter, which clears both fields before applying.
    /// </summary>
    private TrackInsightsFilter? _pendingInsightsFilter;
    private TracksVm _pendingInsightsSourceVm;

    /// <summary>
    /// Created in BindEventsAndActions; every text change restarts it, so its tick fires only after
    /// typing has paused for the whole interval.
    /// </summary>
    private DispatcherTimer _filterTimer;
    /// <summary>
    /// Supplied by whoever creates the page; BindEventsAndActions compares it with a fixed key to
    /// decide whether the quick tag editor pane is set up or collapsed.
    /// </summary>
    private readonly string _ownerKey;

    private IEventAggregator EventAggregator { get; }
    private IImLog Log { get; }
    private IHeliumArtistCache ArtistCache { get; }
    private ITrackViewBusiness TrackViewBusiness { get; }

    private readonly TracksVm _vm;

    /// <summary>
    /// A content filter rebuild is logged only when it takes at least this many milliseconds; for
    /// example a 120 ms rebuild is logged and a 30 ms one is not.
    /// </summary>
    private const long PerfLogThresholdMs = 50;

    /// <summary>
    /// Set when Tracks changed while the content filter was hidden and had no genre selected;
    /// ApplyContentFilterVisibility then hands the current tracks to the filter when it becomes
    /// visible again.
    /// </summary>
    private bool _contentFilterStale;
    /// <summary>
    /// Whether the embedded tag editor is shown in place of the track grid; toggled by
    /// ShowEmbeddedTagEditorAction and cleared by the editor's CloseAction.
    /// </summary>
    private bool TagEditorActive { get; set; }

    /// <summary>
    /// Zero when either the view model or its Tracks collection is null.
    /// </summary>
    public int NumberOfTracks => _vm?.Tracks == null ? 0 : _vm.Tracks.Count;

    public TracksVm InsightsVm => _vm;

    /// <summary>
    /// Hands the view model a separate list of the current tracks (empty when Tracks is null), so
    /// the insights view keeps that list even if Tracks is later replaced, for instance by
    /// ApplyInsightsFilter.
    /// </summary>
    public void PrepareInsights()
    {
        var tracks = _vm.Tracks?.ToList() ?? [];
        _vm.SetInsightsViewTracks(tracks);
    }

    public RelayCommand ActiveExecScriptCommand => _vm.ExecScriptCommand;

    public bool NoDefaultPopulate { get; set; }

    public bool ViewHasSimpleFilter
    {
        get { return _vm.ViewHasSimpleFilter; }
        set { _vm.ViewHasSimpleFilter = value; }
    }

    private bool WebRadioActive => WebradioRoot.Visibility == Visibility.Visible;

    /// <summary>
    /// The summed play time is cast to long, so any fractional part is dropped before formatting;
    /// an empty string is returned when there is no track list.
    /// </summary>
    public string GetTotalDuration => _vm.Tracks == null
        ? string.Empty
        : TalrofenHelpers.FormatTime((long) _vm.GetTotalTimeSum, true) + " " +
          TranslationHelper.GetString("TotalPlaytime");

    public string GetSelectedDuration => _vm.SelectedTracks == null
        ? string.Empty
        : TalrofenHelpers.FormatTime((long) _vm.GetTotalTimeSelectedSum, true) + " " +
          TranslationHelper.GetString("Selected");

    /// <summary>
    /// In album details mode the album details view is asked for the selection, in every other mode
    /// the track grid.
    /// </summary>
    public string SelectedFile => _vm.TrackViewMode == TrackViewModes.AlbumDetails
        ? AlbumDetailsView.SelectedFile()
        : TracksControl.SelectedFile;

    public TrackViewModes TrackViewMode => _vm.TrackViewMode;

    public bool IsViewLoaded => _isLoaded;

    /// <summary>
    /// Lets a caller that filled the list itself mark the page as loaded, so the Loaded handler
    /// does not run its default refresh.
    /// </summary>
    public void MarkViewLoaded() => _isLoaded = true;

    /// <summary>
    /// Has no effect until the next Loaded event applies it.
    /// </summary>
    public void SetPendingInsightsFilter(TrackInsightsFilter filter, TracksVm sourceVm)
    {
        _pendingInsightsFilter = filter;
        _pendingInsightsSourceVm = sourceVm;
    }

    public IPlaylistTrackView PlaylistTrackView => _vm;

    public bool IsEmbeddedPls { get; set; }
    public bool ForceHideQuickEditor { get; set; }

    /// <summary>
    /// Resolves its services from ServiceLocator, creates the view model with this page as its host
    /// and wires the view model's callbacks, the grid and the content filter. Aggregator events are
    /// not subscribed here; SubscribeToEvents does that. Handlers that belong to the visual tree
    /// are added later, in BindEventsAndActions.
    /// </summary>
    public TracksPageUserControl(string ownerKey)
    {
        InitializeComponent();
        _player = ServiceLocator.Instance.BassPlayer;
        EventAggregator = ServiceLocator.Instance.EventAggregator;
        Log = ServiceLocator.Instance.Log;
        ArtistCache = ServiceLocator.Instance.ArtistCache;
        TrackViewBusiness = ServiceLocator.Instance.TrackViewBusiness;
        _ownerKey = ownerKey;

        using var timer = DebugTimer.Start();

        _vm = new TracksVm(this);
        _vm.SetAnimationState += _ => { };
        _vm.FocusGridViewAction += () =>
        {
            GeneralAppHelpers.InvokeOnUiThread(SetFocusToListView);
        };
        // RestoreTracks is followed by RefreshWithFilter, so the restored list comes back through
        // the current filters rather than unfiltered.
        _vm.DefaultCancelPlaylistChangesAction += () =>
        {
            _vm.RestoreTracks();
            _vm.RefreshWithFilter();
        };
        // Nothing is saved when no playlist is selected; otherwise the changes go out under the
        // selected playlist's id.
        _vm.DefaultSavePlaylistChangesAction += async () =>
        {
            if (_vm.SelectedPlaylist == null) return;
            await SavePlsAsync(_vm.SelectedPlaylist.PlaylistId);
        };

        // The grid receives the quick tag control and the grouping menu items so it can drive them
        // itself.
        TracksControl.InitControl(_vm, QuickTagUserControl, AutoTrackToolsMenuItem, GroupingMenuItem, CdGrouping,
            NoGrouping);

        TracksControl.SelectAlbumViewColumns += () => AlbumDetailsView.SelectColumns();

        DataContext = _vm;

        // Single persistent ContentFilterUserControl bound to _vm.Tracks.
        ApplyContentFilterVisibility();
        // The criteria go to the grid first, because
        // RefreshActiveViewAfterContentFilterChangeAsync builds the album, artist and
        // album-details views from the grid's filtered tracks.
        ContentFilterControl.Vm.FilterChanged += async criteria =>
        {
            TracksControl.SetContentFilter(criteria);
            await RefreshActiveViewAfterContentFilterChangeAsync();
        };
        // Keeps the content filter's source in step with Tracks; every other property change is
        // ignored.
        _vm.PropertyChanged += (_, e) =>
        {
            if (e.PropertyName != nameof(TracksVm.Tracks)) return;
            // Skip the rebuild when the filter is hidden AND has no genre criteria to preserve.
            // We'll rebuild on next show. If a genre is selected we still need the rebuild
            // because removing it is the wrong behavior even with the filter panel hidden.
            if (ContentFilterControl.Visibility != Visibility.Visible &&
                ContentFilterControl.Vm.SelectedGenreItem?.Value == null)
            {
                _contentFilterStale = true;
                return;
            }
            _contentFilterStale = false;
            // Times only the SourceTracks assignment, which rebuilds the content filter's choices.
            var sw = Stopwatch.StartNew();
            ContentFilterControl.SourceTracks = _vm.Tracks;
            if (sw.ElapsedMilliseconds >= PerfLogThresholdMs)
            {
                ServiceLocator.Instance.Log.Info(
                    $"[Perf] Content filter rebuild: {_vm.Tracks?.Count ?? 0} tracks, visible: {ContentFilterControl.IsVisible}, {sw.ElapsedMilliseconds} ms.");
            }
        };

        AlbumDetailsView.BindInterfaces(this);
        // Tracks are removed through the view model, then the album details refresh runs. That
        // action is set in BindEventsAndActions, and before then the null check skips it.
        AlbumDetailsView.RemoveTracksAction += tracks =>
        {
            _vm.InvokeRemoveTracks(tracks);
            _vm.RefreshAlbumDetailsAction?.Invoke();
        };
    }

    /// <summary>
    /// SubscribeAsync is used for handlers that await work, Subscribe for the rest. Handlers that
    /// touch the grid go through InvokeOnUiThread, and several act only when ActiveViewType or
    /// TrackViewMode matches their view.
    /// </summary>
    public void SubscribeToEvents()
    {
        EventAggregator.Subscribe<BpmUpdatedEvent>(data => OnBpmUpdated(data));
        EventAggregator.Subscribe<TemperatureUpdatedEvent>(data => OnTemperatureUpdated(data));
        EventAggregator.Subscribe<InitialKeyUpdatedEvent>(data => UpdateInitialKeyForTrack(data.DetailId));
        EventAggregator.Subscribe<RefreshPlayqueueEvent>(data => OnRefreshPlayqueue(data));
        EventAggregator.Subscribe<AdvancedFilterToggledEvent>(data => OnAdvancedFilterToggled(data));
        EventAggregator.Subscribe<ContentFilterToggledEvent>(OnContentFilterToggled);
        EventAggregator.Subscribe<RatingChangedEvent>(data => OnRatingChanged(data));
        EventAggregator.SubscribeAsync<GenreSelectedEvent>(data => OnGenreSelected(data));
        EventAggregator.Subscribe<PlaycounterUpdatedEvent>(data => OnPlaycounterUpdated(data));
        EventAggregator.Subscribe<DropOperationCompletedEvent>(data => OnDropOperationCompleted(data));
        EventAggregator.Subscribe<OptionsUpdatedEvent>(data => OnOptionsUpdated(data));
        EventAggregator.Subscribe<ColVolUpdatedEvent>(data => OnColVolUpdated(data));
        EventAggregator.Subscribe<AlbumImagePastedEvent>(data => OnAlbumImagePasted(data));
        EventAggregator.Subscribe<TrackFavouriteChangedEvent>(data => OnFavouriteChanged(data));
        EventAggregator.Subscribe<FilesTaggedEvent>(data => OnFilesTagged(data));
        EventAggregator.Subscribe<AlbumCollectionChangedEvent>(data => OnAlbumCollectionChanged(data));
        EventAggregator.Subscribe<AlbumCollectionChangedUpdatedIdOnlyEvent>(data =>
            OnAlbumCollectionChangedUpdatedIdOnly(data));
        EventAggregator.Subscribe<AlbumCollectionsChangedEvent>(data => OnAlbumCollectionsChanged(data));
        EventAggregator.Subscribe<TracksRemovedEvent>(data => OnTracksRemoved(data));
        EventAggregator.Subscribe<QuickTagEditorChangedEvent>(data => OnQuickTagEditorChanged(data));
        EventAggregator.Subscribe<QuickTagEditorResizedEvent>(data => OnQuickTagEditorResized(data));
        EventAggregator.Subscribe<QuickTagEditorTemplateChangedEvent>(data => OnQuickTagEditorTemplateChanged(data));
        EventAggregator.Subscribe<ArtistImagePastedEvent>(data => OnArtistImagePasted(data));
        EventAggregator.SubscribeAsync<MultipleArtistsEditedEvent>(data => OnMultipleArtistsEdited(data));
        EventAggregator.SubscribeAsync<ReleaseTypeChangedEvent>(data => OnReleaseTypeChangedAsync(data));
        EventAggregator.SubscribeAsync<PlaylistChangedEvent>(data => OnPlaylistChangedEventAsync(data));
        EventAggregator.Subscribe<UpdateNowPlayingEvent>(OnUpdateNowPlayingEvent);
    }

    /// <summary>
    /// Replaces the view model's save and cancel actions; the default actions set in the
    /// constructor are separate members and stay as they are.
    /// </summary>
    public void SetPlaylistActions(Action saveAction, Action cancelAction)
    {
        _vm.SavePlaylistChangesAction = saveAction;
        _vm.CancelPlaylistChangesAction = cancelAction;
    }

    public void SetSelectedPlaylist(HeliumPlaylist playlist)
    {
        _vm.SelectedPlaylist = playlist;
    }

    public void SetInternalId(string id)
    {
        _vm.SelectedInternalId = id;
    }

    public bool NoViewChangeEvent { get; set; }

    /// <summary>
    /// Besides mirroring the value into the view model, re-evaluates content filter visibility,
    /// since album details and non-smart playlists hide it.
    /// </summary>
    public TracklistType TracklistType
    {
        get { return _tracklistType; }
        set
        {
            _tracklistType = value;
            _vm.TracklistType = _tracklistType;
            ApplyContentFilterVisibility();
        }
    }
    private TracklistType _tracklistType;

    /// <summary>
    /// A playlist shows the content filter only while this is true, so the visibility is
    /// recalculated on every change.
    /// </summary>
    public bool IsSmartPlaylistMode
    {
        get { return _isSmartPlaylistMode; }
        set
        {
            _isSmartPlaylistMode = value;
            ApplyContentFilterVisibility();
        }
    }
    private bool _isSmartPlaylistMode;

    public string SelectFile(string defaultPath)
    {
        return SelectPictureFileHelper.SelectFile(defaultPath);
    }

    /// <summary>
    /// Collapses the quick tag editor column and its splitter, like the ForceHideQuickEditor branch
    /// of ToggleQuickTagEditor but without setting that flag.
    /// </summary>
    public void UpdatePanels()
    {
        GridSplitter.Width = 0;
        QtColumnDef.Width = new GridLength(0);
        GridSplitter.Visibility = Visibility.Collapsed;
        LeftPane.Visibility = Visibility.Collapsed;
    }

    /// <summary>
    /// Uses a brush with alpha 2 out of 255 rather than no brush, so the grid still has a
    /// background while it looks transparent.
    /// </summary>
    public void SetTransparentSelector()
    {
        this.InnerGrid.Background = new SolidColorBrush(Color.FromArgb(2, 30, 30, 30));
        TracksControl.SetTransparentSelector();
    }

    public void SetOpaqueSelector()
    {
        InnerGrid.Background = new SolidColorBrush(Telerik.Windows.Controls.VisualStudio2013Palette.Palette.MainColor);
        TracksControl.SetOpaqueSelector();
    }

    /// <summary>
    /// Maps the mode picked on either mode control to its show method. Afterwards it stores the
    /// resulting TrackViewMode as an int in global state, which RestoreTracklistModeAsync reads to
    /// reopen the same view next time.
    /// </summary>
    private async Task HandleTrackListViewChange(TrackListModeUserControl control)
    {
        switch (control.ViewMode)
        {
            case TracklistViewModes.Tracks:
                ShowTrackDetails();
                break;
            case TracklistViewModes.Albums:
            case TracklistViewModes.Cards:
                await ShowAlbumView(control.ViewMode);
                break;
            case TracklistViewModes.AlbumDetails:
                await ShowAlbumDetails();
                break;
            case TracklistViewModes.Artists:
                await ShowArtists();
                break;
        }

        HeliumGlobal.Instance.TrackListMode = (int)_vm.TrackViewMode;
        GeneralAppHelpers.GetMainWindow.UpdateStatusBar("");
    }

    /// <summary>
    /// Called on every Loaded; the guard makes only the first call do anything.
    /// </summary>
    private void BindEventsAndActions()
    {
        // Loaded fires each time the page is shown again; the handlers are added only once.
        if (_eventsAndActionsBound) return;

        _eventsAndActionsBound = true;

        DataContext = _vm;
        TagToolsButton.DataContext = _vm;

        _vm.HyperlinksEnabled = !HeliumGlobal.Instance.DisableHyperlinksInTracklists;

        _vm.RebindAction += RebindHard;

        // Points the grid at the current Tracks collection before rebinding; nothing happens while
        // Tracks is null.
        _vm.RebindSoftAction += () =>
        {
            if (_vm.Tracks is not null)
            {
                TracksControl.SetItemSource(_vm.Tracks);
                Rebind();
            }
        };

        _vm.RefreshAlbumsAction += RefreshWithFilterAlbums;

        _vm.RefreshAlbumDetailsAction += async () =>
            await AlbumDetailsView.Populate(_vm.Tracks.ToList());

        TrackListModeUserControl.ModeChanged += async sender => await HandleTrackListViewChange(sender);
        TrackListModeUserControl.InsightsClicked = InsightsButton_OnClick;
        BackingTrackListModeUserControl.ModeChanged += async sender => await HandleTrackListViewChange(sender);

        // 650 ms debounce: OnTextFilterTimerTick runs only after typing has paused for this long.
        _filterTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(650) };
        _filterTimer.Tick += OnTextFilterTimerTick;

        VisualStudio2013Palette.Palette.FontSize = StyleHelper.DefaultFontSize;

        _vm.EditModeToggled += EditModeToggledAction;

        Rating.OnRatingChanged += async (_, _) => await OnRatingChanged();

        _vm.QuickTagUserControl = QuickTagUserControl;

        // For any owner other than the similar-tracks page, the quick tag editor is filled,
        // disabled and shown or hidden from the saved global setting without flipping it; for that
        // page its column and splitter are collapsed.
        if (_ownerKey != "TrackDetailsSimilarTracksPage" && _ownerKey != "TrackDetailsSimilarTracksPage")
        {
            QuickTagUserControl.Populate();
            QuickTagUserControl.EnableControl(false);
            ToggleQuickTagEditor(false);
        }
        else
        {
            GridSplitter.Width = 0;
            QtColumnDef.Width = new GridLength(0);
            GridSplitter.Visibility = Visibility.Collapsed;
            LeftPane.Visibility = Visibility.Collapsed;
        }

        _vm.UpdateItemSourceAction += () => { TracksControl.RefreshGridViewItems(); };

        TagEditorControl.IsEmbedded = true;
        // The visibilities are derived from TagEditorActive, which has just been set false, so the
        // editor is hidden, the grid shown and the editor disabled.
        TagEditorControl.CloseAction += _ =>
        {
            TagEditorActive = false;
            TagEditorControl.Visibility = TagEditorActive ? Visibility.Visible : Visibility.Collapsed;
            TracksControl.Visibility = TagEditorActive ? Visibility.Collapsed : Visibility.Visible;
            TagEditorControl.EnableState(false);
        };

        // Works as a toggle: a second call closes the editor the same way CloseAction does. On
        // opening, the grid is hidden before the files are fetched; SelectedFilesAsync falls back
        // to all tracks when nothing is selected, and holding Alt at that moment passes allFiles
        // as true.
        _vm.ShowEmbeddedTagEditorAction += async () =>
        {
            if (TagEditorActive)
            {
                TagEditorActive = false;
                TagEditorControl.Visibility = TagEditorActive ? Visibility.Visible : Visibility.Collapsed;
                TracksControl.Visibility = TagEditorActive ? Visibility.Collapsed : Visibility.Visible;
                TagEditorControl.EnableState(false);
                return;
            }

            TagEditorActive = true;
            TagEditorControl.Visibility = Visibility.Visible;
            TracksControl.Visibility = Visibility.Collapsed;

            var list = await SelectedFilesAsync();

            var allFiles = Keyboard.Modifiers.HasFlag(ModifierKeys.Alt);
            TagEditorControl.InitFromFiles(list, allFiles);
        };

        // The filter control is bound before HideShowFilter sets its visibility.
        BindFilterControlEvents();

        HideShowFilter();
    }

    private async Task OnPlaylistChangedEventAsync(PlaylistChangedEvent data)
    {
        await TracksPageHelper.PopulatePlaylistsAsync(_vm.Tracks);
    }

    private void OnUpdateNowPlayingEvent(UpdateNowPlayingEvent data)
    {
        TracksControl.HardRefresh();
    }

    /// <summary>
    /// The albums view takes the change first, then the active mode is refreshed. Track details
    /// re-point and rebind the grid, albums/cards reapply album filters, artists refilter, and
    /// album details are rebuilt from every track in Tracks.
    /// </summary>
    private async Task OnReleaseTypeChangedAsync(ReleaseTypeChangedEvent data)
    {
        AlbumsRoot.RefreshReleaseType(data);

        if (_vm.TrackViewMode == TrackViewModes.TrackDetails)
        {
            TracksControl.SetItemSource(_vm.Tracks);
            Rebind();
        }
        else if (_vm.TrackViewMode is TrackViewModes.Albums or TrackViewModes.Cards)
        {
            RefreshWithFilterAlbums();
        }
        else if (_vm.TrackViewMode == TrackViewModes.Artists)
        {
            await RefreshWithFilterArtistsAsync();
        }
        else if (_vm.TrackViewMode == TrackViewModes.AlbumDetails)
            await AlbumDetailsView.Populate(_vm.Tracks.ToList());
    }

    /// <summary>
    /// The rating control's value becomes the view model's rating filter, then the active mode is
    /// refreshed through the same per-mode dispatch as a release type change.
    /// </summary>
    private async Task OnRatingChanged()
    {
        _vm.RatingFilter = Rating.Value;

        if (_vm.TrackViewMode == TrackViewModes.TrackDetails)
        {
            TracksControl.SetItemSource(_vm.Tracks);
            Rebind();
        }
        else if (_vm.TrackViewMode is TrackViewModes.Albums or TrackViewModes.Cards)
        {
            RefreshWithFilterAlbums();
        }
        else if (_vm.TrackViewMode == TrackViewModes.Artists)
        {
            await RefreshWithFilterArtistsAsync();
        }
        else if (_vm.TrackViewMode == TrackViewModes.AlbumDetails)
            await AlbumDetailsView.Populate(_vm.Tracks.ToList());
    }

    /// <summary>
    /// Apply saves the filter file, stores the filter globally and refreshes; any exception from
    /// these steps is caught and shown as a message. Reset saves, clears the global filter and
    /// resets the quick filters. The saved filter is loaded only after both handlers are attached.
    /// </summary>
    private void BindFilterControlEvents()
    {
        if (_filterControlInitiated) return;

        _filterControlInitiated = true;

        FilterControl.HorisontalFilterView = HorisontalFilterView.Tracks;
        FilterControl.ApplyFilterAction += async filter =>
        {
            try
            {
                FilterControl.SaveFilter(TalrofenHelpers.TracksFilterFile);
                HeliumGlobal.Instance.ActiveTrackFilter = filter;
                await RefreshWithFilterAsync();
            }
            catch (Exception)
            {
                MessageBoxWindow.ShowMessage("Could not apply filter. If this issue persists, please contact support.",
                    "");
            }
        };

        FilterControl.ResetFilterAction += async () =>
        {
            FilterControl.SaveFilter(TalrofenHelpers.TracksFilterFile);
            HeliumGlobal.Instance.ActiveTrackFilter = string.Empty;
            await ResetFilterAsync();
        };

        FilterControl.LoadFilter(TalrofenHelpers.TracksFilterFile);
    }

    private void EditModeToggledAction()
    {
        TracksControl.EditModeToggledAction();
    }

    /// <summary>
    /// Takes one of two paths. When the list was already loaded as Tracks with columns initialised,
    /// it only republishes the view change, re-points the grid, reapplies sorting and any pending
    /// insights filter. Otherwise it binds shortcuts and, for Tracks lists, restores the quick
    /// filter and runs the first refresh. As an async void handler, every exception is caught here,
    /// logged and shown.
    /// </summary>
    private async void TracksPage_OnLoaded(object sender, RoutedEventArgs e)
    {
        try
        {
            using var timer = DebugTimer.Start();

            BindEventsAndActions();
            timer.Stamp();

            var mainwindw = GeneralAppHelpers.GetMainWindow;

            if (_isLoaded && TracklistType == TracklistType.Tracks &&
                TracksControl.InitLoadedColumns)
            {
                if (!NoViewChangeEvent)
                {
                    // ActiveViewType is set before the event is published so that subscribers
                    // reading it see the tracks view.
                    GlobalViewStates.ActiveViewType = ViewTypes.Tracks;

                    await EventAggregator.PublishAsync(new ViewChangedEvent());
                }

                mainwindw?.EnableNavigationButtons(true);
                mainwindw?.UpdateStatusBar("");

                TracksControl.SetItemSource(_vm.Tracks);
                TracksControl.ApplySortingToGrid();
                ApplyInsightsButtonVisibility();
                ApplyPendingInsightsFilter();

                return;
            }

            BindShortCuts();

            if (TracklistType == TracklistType.Tracks)
            {
                if (!NoViewChangeEvent)
                {
                    GlobalViewStates.ActiveViewType = ViewTypes.Tracks;
                    await EventAggregator.PublishAsync(new ViewChangedEvent());
                }

                // RestoreQuickFilter returns early unless ActiveViewType is Tracks, which is set
                // just above only when NoViewChangeEvent is false.
                RestoreQuickFilter();

                // Once this and _isLoaded are both true, later Loaded events take the fast path.
                TracksControl.InitLoadedColumns = true;

                if (!_isLoaded && !NoDefaultPopulate)
                {
                    var sw = new Stopwatch();
                    sw.Start();

                    // _isLoaded is set before awaiting Refresh, so a Loaded that arrives during
                    // the await takes the fast path instead of starting a second refresh.
                    _isLoaded = true;
                    await _vm.Refresh();
                    Rebind();
                }

                mainwindw?.EnableNavigationButtons(true);

                ApplyInsightsButtonVisibility();
            }

            TracksControl.SetItemSource(_vm.Tracks);
            TracksControl.ApplySortingToGrid();
            ApplyPendingInsightsFilter();
        }
        catch (Exception ex)
        {
            Log.Error("Could not load TracksPageUserControl.", ex);
            MessageBox.Show("Oops! An error occurred when opening the tracks view.");
        }
    }

    /// <summary>
    /// Both fields are cleared before the filter is applied, so the filter runs once even if
    /// ApplyInsightsFilter throws or Loaded fires again.
    /// </summary>
    private void ApplyPendingInsightsFilter()
    {
        if (!_pendingInsightsFilter.HasValue) return;
        var filter = _pendingInsightsFilter.Value;
        var source = _pendingInsightsSourceVm;
        _pendingInsightsFilter = null;
        _pendingInsightsSourceVm = null;
        ApplyInsightsFilter(filter, source);
        GeneralAppHelpers.GetMainWindow?.UpdateStatusBar("");
    }

    /// <summary>
    /// The forced-hidden state wins over the global setting. Only the advanced filter and its apply
    /// button are affected, not the surrounding filter panel.
    /// </summary>
    private void HideShowFilter()
    {
        if (_filterForceHidden)
        {
            FilterControl.Visibility = Visibility.Collapsed;
            ApplyButton.Visibility = Visibility.Collapsed;
            return;
        }

        if (HeliumGlobal.Instance.ShowAdvancedFilters)
        {
            FilterControl.Visibility = Visibility.Visible;
            ApplyButton.Visibility = Visibility.Visible;
        }
        else
        {
            FilterControl.Visibility = Visibility.Collapsed;
            ApplyButton.Visibility = Visibility.Collapsed;
        }
    }

    private void BindShortCuts()
    {
        TracksControl.BindShortCuts();
        AlbumsRoot.BindShortCuts();
        AlbumDetailsView.BindShortCuts();
    }

    /// <summary>
    /// Clears the forced-hidden state, shows the whole filter panel and its splitter, then shows
    /// the advanced part only when the global setting asks for it.
    /// </summary>
    public void ShowFilter()
    {
        _filterForceHidden = false;
        FilterPanel.Visibility = Visibility.Visible;
        FilterSplitter.Visibility = Visibility.Visible;

        if (HeliumGlobal.Instance.ShowAdvancedFilters)
        {
            FilterControl.Visibility = Visibility.Visible;
            ApplyButton.Visibility = Visibility.Visible;
        }
        else
        {
            FilterControl.Visibility = Visibility.Collapsed;
            ApplyButton.Visibility = Visibility.Collapsed;
        }
    }

    /// <summary>
    /// The panel stays hidden, including through HideShowFilter calls, until ShowFilter runs;
    /// removeMargin also zeroes the outer margins.
    /// </summary>
    public void HideFilter(bool removeMargin = false)
    {
        _filterForceHidden = true;
        FilterPanel.Visibility = Visibility.Collapsed;
        if (removeMargin)
        {
            Root.Margin = new Thickness(0);
            InnerGrid.Margin = new Thickness(0);
        }

        FilterControl.Visibility = Visibility.Collapsed;
    }

    /// <summary>
    /// Does nothing unless the mode control is visible. The stored int is read as a TrackViewModes
    /// value and the matching TracklistViewModes is set on the control; an unmatched value leaves
    /// the control's mode as it was. The view is then chosen from the control's mode, and any mode
    /// other than the four tested ones shows album details.
    /// </summary>
    private async Task RestoreTracklistModeAsync()
    {
        if (TrackListModeUserControl.Visibility == Visibility.Visible)
        {
            switch ((TrackViewModes) HeliumGlobal.Instance.TrackListMode)
            {
                case TrackViewModes.TrackDetails:
                    TrackListModeUserControl.SetMode(TracklistViewModes.Tracks);
                    break;
                case TrackViewModes.Albums:
                    TrackListModeUserControl.SetMode(TracklistViewModes.Albums);
                    break;
                case TrackViewModes.Cards:
                    TrackListModeUserControl.SetMode(TracklistViewModes.Cards);
                    break;
                case TrackViewModes.AlbumDetails:
                    TrackListModeUserControl.SetMode(TracklistViewModes.AlbumDetails);
                    break;
                case TrackViewModes.Artists:
                    TrackListModeUserControl.SetMode(TracklistViewModes.Artists);
                    break;
            }

            if (TrackListModeUserControl.ViewMode == TracklistViewModes.Tracks)
            {
                ShowTrackDetails();
            }
            else if (TrackListModeUserControl.ViewMode == TracklistViewModes.Artists)
            {
                await ShowArtists();
            }
            else if (TrackListModeUserControl.ViewMode == TracklistViewModes.Albums)
            {
                await ShowAlbumView(TracklistViewModes.Albums);
            }
            else if (TrackListModeUserControl.ViewMode == TracklistViewModes.Cards)
            {
                await ShowAlbumView(TracklistViewModes.Cards);
            }
            else
            {
                await ShowAlbumDetails();
            }
        }
    }

    /// <summary>
    /// Zeroes the margins and hides the genre box. With hideButtons true, the mode control is
    /// collapsed first, so RestoreTracklistModeAsync below returns without switching views.
    /// </summary>
    public async Task AdjustFilterForTrackViewsAsync(bool hideButtons = true)
    {
        Root.Margin = new Thickness(0);
        InnerGrid.Margin = new Thickness(0);
        FilterPanel.Margin = new Thickness(0);

        GenreCombobox.Visibility = Visibility.Collapsed;

        if (hideButtons)
            TrackListModeUserControl.Visibility = Visibility.Collapsed;

        await RestoreTracklistModeAsync();
    }

    /// <summary>
    /// The mode control is made visible before RestoreTracklistModeAsync, which is what lets the
    /// saved view be restored. Setting TracklistType also re-evaluates the content filter.
    /// </summary>
    public async Task SetMusicExplorerModeAsync()
    {
        FilterPanel.Margin = new Thickness(0, 0, 0, 0);
        TrackListModeUserControl.Visibility = Visibility.Visible;
        TracksControl.AddToPlaylistMenuItem.Visibility = Visibility.Visible;

        GenreCombobox.Visibility = Visibility.Collapsed;

        TracklistType = TracklistType.MusicExplorer;

        Root.Margin = new Thickness(0);
        InnerGrid.Margin = new Thickness(0);

        await RestoreTracklistModeAsync();
        ApplyInsightsButtonVisibility();
    }

    /// <summary>
    /// Forces the grid view: the Tracks mode is selected and ShowTrackDetails runs, and the mode
    /// control is collapsed again at the end. The AlbumDetails list type hides the content filter
    /// and stops ApplyInsightsButtonVisibility from showing the insights button.
    /// </summary>
    public void SetAlbumDetailsMode()
    {
        FilterPanel.Margin = new Thickness(0);
        TrackListModeUserControl.Visibility = Visibility.Visible;
        TracksControl.AddToPlaylistMenuItem.Visibility = Visibility.Visible;

        GenreCombobox.Visibility = Visibility.Collapsed;
        FilterPanel.Visibility = Visibility.Collapsed;
        TracklistType = TracklistType.AlbumDetails;
        Root.Margin = new Thickness(0);
        InnerGrid.Margin = new Thickness(0);
        FilterSplitter.Visibility = Visibility.Collapsed;

        TrackListModeUserControl.SetMode(TracklistViewModes.Tracks);
        TracksPageTrackUserControl.SetAlbumDetailsMode();
        ShowTrackDetails();
        BackingEditPanel.Visibility = Visibility.Collapsed;
        FilterPanel.Visibility = Visibility.Collapsed;
        TrackListModeUserControl.Visibility = Visibility.Collapsed;
    }

    /// <summary>
    /// The Playlist list type hides the content filter unless IsSmartPlaylistMode is set.
    /// AdjustFilterForTrackViewsAsync is called with its default, which collapses the mode control.
    /// </summary>
    public async Task SetPlaylistModeAsync()
    {
        TracklistType = TracklistType.Playlist;
        TracksControl.SetPlaylistMode();
        Root.Margin = new Thickness(0);
        InnerGrid.Margin = new Thickness(0);
        await AdjustFilterForTrackViewsAsync();
        ApplyInsightsButtonVisibility();
    }

    public void ClearSortDescriptions()
    {
        TracksControl.ClearSortDescriptions();
    }

    /// <summary>
    /// The next Loaded takes the full path and, for Tracks lists without NoDefaultPopulate, reloads
    /// the data.
    /// </summary>
    public void SetNeedsRefresh()
    {
        _isLoaded = false;
    }

    public void SetIsBusy(bool isBusy)
    {
        _vm.IsBusy = isBusy;
    }

    public async Task RefreshDataHard()
    {
        await _vm.Refresh();
        TracksControl.Rebind();
    }

    public void RebindHard(bool saveSorting = false)
    {
        TracksControl.RebindHard(saveSorting);
    }

    public void UpdateFavourite(int detailId, bool isFav)
    {
        TracksControl.UpdateFavourite(detailId, isFav);
    }

    public void Rebind(bool reindex = true, bool clear = true)
    {
        TracksControl.Rebind(reindex, clear);
    }

    /// <summary>
    /// The timer is stopped first, so one pause produces one tick. Empty text resets every quick
    /// filter. Text of one to three characters is ignored without touching FilterString, so "abc"
    /// does nothing and "abcd" filters, and shortening the text to three characters leaves the
    /// previous filter in place.
    /// </summary>
    private async void OnTextFilterTimerTick(object sender, EventArgs e)
    {
        _filterTimer.Stop();

        if (FilterTextBox.Text == string.Empty)
        {
            _vm.FilterString = string.Empty;
            await ResetFilterAsync();
        }
        else
        {
            if (FilterTextBox.Text.Length <= 3)
                return;

            _vm.FilterString = FilterTextBox.Text;

            // In web radio mode the text filters the channel list instead of tracks.
            if (WebRadioActive)
                FilterWebRadioChannels();
            else
                await RefreshWithFilterAsync();
        }
    }

    private void FilterTextBox_TextChanged(object sender, TextChangedEventArgs e)
    {
        _filterTimer.Stop();
        _filterTimer.Start();
    }

    public void SetHasFilter(bool value)
    {
        _vm.FilterActive = value;
    }

    /// <summary>
    /// Refreshes only the active mode. Album details first filter the view model, then are rebuilt
    /// from every track in Tracks. The status bar is cleared at the end.
    /// </summary>
    public async Task RefreshWithFilterAsync()
    {
        if (_vm.TrackViewMode == TrackViewModes.TrackDetails)
        {
            _vm.RefreshWithFilter();
        }
        else if (_vm.TrackViewMode is TrackViewModes.Albums or TrackViewModes.Cards)
        {
            RefreshWithFilterAlbums();
        }
        else if (_vm.TrackViewMode == TrackViewModes.Artists)
        {
            await RefreshWithFilterArtistsAsync();
        }
        else if (_vm.TrackViewMode == TrackViewModes.AlbumDetails)
        {
            _vm.RefreshWithFilter();
            await AlbumDetailsView.Populate(_vm.Tracks.ToList());
        }

        GeneralAppHelpers.GetMainWindow.UpdateStatusBar("");
    }

    public async Task ResetFilterAsync()
    {
        // AvoidRefresh is held while the rating, favourite, genre and text are reset, so the view model
        // is refreshed once at the end rather than once per property.
        _vm.AvoidRefresh = true;
        Rating.Value = 0;
        _vm.IsFavourite = false;
        _vm.RatingFilter = 0;
        // When Genres is not null it must hold at least one entry, because index 0 is read as the
        // "no genre" choice.
        if (_vm.Genres != null) _vm.SelectedGenre = _vm.Genres[0];
        FilterTextBox.Text = string.Empty;
        _vm.AvoidRefresh = false;

        _vm.RefreshWithFilter();

        // After the view model refresh, the albums view is refreshed when the active view type is
        // Tracks, otherwise the artists view when in Artists mode; the grid is then rebound and
        // its sorting restored.
        if (GlobalViewStates.ActiveViewType == ViewTypes.Tracks)
            AlbumsRoot.RefreshWithFilter();
        else if (_vm.TrackViewMode == TrackViewModes.Artists)
            await ArtistsRoot.RefreshWithFilter();

        Rebind();
        TracksControl.RestoreSorting();

        if (_vm.TrackViewMode == TrackViewModes.AlbumDetails)
        {
            _vm.RefreshWithFilter();
            await AlbumDetailsView.Populate(_vm.Tracks.ToList());
        }
    }

    /// <summary>
    /// Uses the startup refresh instead of Refresh and marks the page loaded, so the first Loaded
    /// does not run the default refresh.
    /// </summary>
    public async Task InitViewAsync()
    {
        using var timer = DebugTimer.Start();
        await _vm.RefreshStartupAsync();
        _isLoaded = true;
        Rebind();
        ApplyInsightsButtonVisibility();
    }

    /// <summary>
    /// Shows the insights button for every list type except album details; nothing here ever hides
    /// it.
    /// </summary>
    private void ApplyInsightsButtonVisibility()
    {
        if (TracklistType == TracklistType.AlbumDetails) return;
        TrackListModeUserControl.SetInsightsVisibility(true);
    }

    private void InsightsButton_OnClick()
    {
        PrepareInsights();
        GeneralAppHelpers.GetMainWindow.ShowTrackInsightsView(_vm, true);
    }

    public void SetIsDirty()
    {
        _vm.IsDirty = true;
    }

    public void RefreshItems()
    {
        TracksControl.RefreshItems();
    }

    /// <summary>
    /// Album collection changes are passed to the albums view only while albums or cards are shown.
    /// </summary>
    public void AlbumCollectionChangedUpdateIdOnly(int albumId)
    {
        if (_vm.TrackViewMode != TrackViewModes.Albums && _vm.TrackViewMode != TrackViewModes.Cards)
            return;

        AlbumsRoot.AlbumCollectionChangedUpdateIdOnly(albumId);
    }

    public void AlbumCollectionChanged(int albumId)
    {
        if (_vm.TrackViewMode != TrackViewModes.Albums && _vm.TrackViewMode != TrackViewModes.Cards)
            return;

        AlbumsRoot.AlbumCollectionChanged(albumId);
    }

    /// <summary>
    /// Copies the global single-line genre setting into the view model, then rebinds so the grid
    /// shows the change.
    /// </summary>
    private void UpdateGenreColumn()
    {
        _vm.GenreIsSingleLine = HeliumGlobal.Instance.GenreIsSingleLine;
        Rebind();
    }

    public void InvokeLoadColumns()
    {
        GeneralAppHelpers.InvokeOnUiThread(() => TracksControl.LoadColumns());
    }

    /// <summary>
    /// In album details mode the column chooser belongs to the album details view; in every other
    /// mode it belongs to the grid.
    /// </summary>
    private void SelectColumns_OnClick(object sender, RadRoutedEventArgs e)
    {
        if (_vm.TrackViewMode == TrackViewModes.AlbumDetails)
        {
            AlbumDetailsView.SelectColumns();
            return;
        }

        TracksControl.SelectColumns();
    }

    public void ChangeBusy(bool state)
    {
        _vm.IsBusy = state;
    }

    public void MoveSelectedUp()
    {
        TracksControl.MoveSelectedUp();
    }

    public void MoveSelectedDown()
    {
        TracksControl.MoveSelectedDown();
    }

    public void MoveSelectedFirst()
    {
        TracksControl.MoveSelectedFirst();
    }

    public void MoveSelectedLast()
    {
        TracksControl.MoveSelectedLast();
    }

    public bool OwnerHasFocus
    {
        get => TracksControl.OwnerHasFocus;
        set => TracksControl.OwnerHasFocus = value;
    }

    /// <summary>
    /// Accepts an ObservableCollection or a List of tracks, fills their playlist data and hands
    /// them to the view model, dropping subtracks unless ShowParentTrackForSubtracks is set. Any
    /// other non-null type skips the view model update but still re-points the grid and refilters.
    /// Null clears the list and the grid. The active child view is then rebuilt, sorting restored
    /// and columns autosized when enabled.
    /// </summary>
    public async void UpdateItemSource(object newSource)
    {
        if (newSource is not null)
        {
            _isLoaded = true;
            if (newSource is ObservableCollection<HeliumTrack> heliumTracks)
            {
                await TracksPageHelper.PopulatePlaylistsAsync(heliumTracks);
                _vm.SetItemSource(HeliumGlobal.Instance.ShowParentTrackForSubtracks
                    ? heliumTracks.ToList()
                    : heliumTracks.ToList().FilterSubtracks());
            }
            else if (newSource is List<HeliumTrack> tracks)
            {
                await TracksPageHelper.PopulatePlaylistsAsync(tracks);
                _vm.SetItemSource(HeliumGlobal.Instance.ShowParentTrackForSubtracks
                    ? tracks
                    : tracks.FilterSubtracks());
            }

            TracksControl.SetItemSource(_vm.Tracks);
            _vm.RefreshWithFilter();
        }

        else
        {
            _vm.Tracks?.Clear();
            TracksControl.ClearItemsSource();
        }

        // The album scope is cleared before UpdateAlbums so the albums view is built afresh from
        // the new tracks.
        if (_vm.TrackViewMode is TrackViewModes.Albums or TrackViewModes.Cards)
        {
            AlbumsRoot.ClearAlbumScope();
            await UpdateAlbums();
        }
        else if (_vm.TrackViewMode == TrackViewModes.AlbumDetails)
        {
            if (_vm.Tracks != null)
            {
                var filtered = TracksControl.GetFilteredTracks();
                var source = filtered.Count > 0 ? filtered : _vm.Tracks.ToList();
                await AlbumDetailsView.Populate(source ?? []);
            }
        }
        else if (_vm.TrackViewMode == TrackViewModes.Artists)
        {
            await UpdateArtists();
        }

        TracksControl.RestoreSorting();

        if (HeliumGlobal.Instance.AutoSizeColumns)
            AutoSizeRadMenuItem_OnClick(null, null);
    }

    /// <summary>
    /// In albums or cards mode the first non-empty source wins: files of the selected albums, the
    /// grid's filtered tracks, the grid's selection, then every track. Album details use their own
    /// selection, and the grid selection is ordered by Index. An empty selection falls back to
    /// every track. If Tracks is null when that fallback is needed, the exception is logged and an
    /// empty list is returned.
    /// </summary>
    public async Task<IMFileList> SelectedFilesAsync()
    {
        var res = new IMFileList();

        try
        {
            List<HeliumTrack> files;

            switch (_vm.TrackViewMode)
            {
                case TrackViewModes.Albums:
                case TrackViewModes.Cards:
                    if (AlbumsRoot.SelectedFiles() is { } albumFiles) return albumFiles.ToIMFileList();

                    var filteredTracks = TracksControl.GetFilteredTracks();
                    if (filteredTracks.Count > 0) return filteredTracks.ToIMFileList();

                    var selectedTracks = TracksControl.SelectedTracks;
                    return selectedTracks.Count > 0 ? selectedTracks.ToIMFileList() : _vm.Tracks.ToList().ToIMFileList();
                case TrackViewModes.AlbumDetails:
                    files = AlbumDetailsView.SelectedTracks(true);
                    break;
                default:
                    files = TracksControl.SelectedTracks.OrderBy(x => x.Index).ToList();
                    break;
            }

            return files.Count > 0 ? files.ToIMFileList() : _vm.Tracks.ToList().ToIMFileList();
        }
        catch (Exception e)
        {
            Log.Warning("Error getting selected files in TracksPageUserControl. " + e.Message);
        }

        await Task.CompletedTask;

        return res;
    }

    /// <summary>
    /// Builds a new list from the albums view's selection or the grid's; a null albums selection
    /// gives an empty list, and after an exception the list holds whatever was added before it.
    /// </summary>
    public List<HeliumTrack> SelectedTracks
    {
        get
        {
            var tracks = new List<HeliumTrack>();

            try
            {
                List<HeliumTrack> selectedTracks;

                if (_vm.TrackViewMode is TrackViewModes.Albums or TrackViewModes.Cards)
                {
                    selectedTracks = AlbumsRoot.SelectedFiles();
                    if (selectedTracks == null)
                        return tracks;
                }
                else
                {
                    selectedTracks = TracksControl.SelectedTracks;
                }

                foreach (var track in selectedTracks)
                    tracks.Add(track);
            }
            catch (Exception e)
            {
                Log.Warning("Error getting selected tracks in TracksPageUserControl. " + e.Message);
            }

            return tracks;
        }
    }

    /// <summary>
    /// In albums or cards mode a null selection becomes an empty sequence; otherwise the grid's
    /// selection is returned as it is.
    /// </summary>
    public IEnumerable<INeonTrack> SelectedNeonTracks
    {
        get
        {
            if (_vm.TrackViewMode == TrackViewModes.Albums || _vm.TrackViewMode == TrackViewModes.Cards)
                return AlbumsRoot.SelectedFiles() ?? [];

            return TracksControl.SelectedTracks;
        }
    }

    /// <summary>
    /// Returns the albums currently shown by the albums view rather than only the selected ones; in
    /// every other mode it is empty.
    /// </summary>
    public IEnumerable<INeonAlbum> SelectedNeonAlbums
    {
        get
        {
            if (_vm.TrackViewMode is TrackViewModes.Albums or TrackViewModes.Cards)
                return AlbumsRoot.ShownAlbums();

            return [];
        }
    }

    public IEnumerable<INeonArtist> SelectedNeonArtists
    {
        get
        {
            if (_vm.TrackViewMode == TrackViewModes.Artists)
                return ArtistsRoot.SelectedArtists();

            return [];
        }
    }

    public INeonAlbum SelectedAlbum
    {
        get
        {
            return _vm.TrackViewMode switch
            {
                TrackViewModes.Albums or TrackViewModes.Cards => AlbumsRoot.SelectedAlbum(),
                TrackViewModes.AlbumDetails => AlbumDetailsView.SelectedAlbum(),
                _ => null
            };
        }
    }

    /// <summary>
    /// Only track details use the view model's command; every other mode, album details and artists
    /// included, uses the albums view's command.
    /// </summary>
    public RelayCommand ActiveSetReleaseTypeCommand =>
        _vm.TrackViewMode == TrackViewModes.TrackDetails
            ? _vm.SetReleaseTypeCommand
            : AlbumsRoot.SetReleaseTypeCommand();

    public IMFileList AllFilesInView
    {
        get
        {
            if (_vm.TrackViewMode is TrackViewModes.Albums or TrackViewModes.Cards)
                return AlbumsRoot.AllFilesInView();

            return _vm.AllFilesInView;
        }
    }

    public void InvokeSelectColumns() => SelectColumns_OnClick(null, new RadRoutedEventArgs());

    /// <summary>
    /// Any exception from the lookup yields an empty list.
    /// </summary>
    public static async Task<List<HeliumAlbum>> GetAlbumsFromAlbumIdsAsListAsync(HashSet<int> ids)
    {
        try
        {
            return await ServiceLocator.Instance.AlbumViewBusiness.GetAlbumsFromAlbumids(ids);
        }
        catch
        {
            return [];
        }
    }

    /// <summary>
    /// Outside albums and cards this returns the albums of every track in Tracks, not just selected
    /// ones. The HashSet removes repeated ids, so ten tracks from two albums lead to a lookup of
    /// two ids.
    /// </summary>
    public async Task<IEnumerable<HeliumAlbum>> SelectedAlbumsAsync()
    {
        if (_vm.TrackViewMode == TrackViewModes.Albums || _vm.TrackViewMode == TrackViewModes.Cards)
            return AlbumsRoot.SelectedAlbums();

        if (_vm.Tracks == null)
            return [];

        HashSet<int> ids = [];

        foreach (var track in _vm.Tracks)
        {
            ids.Add(track.AlbumId);
        }

        return await GetAlbumsFromAlbumIdsAsListAsync(ids);
    }

    /// <summary>
    /// The starting list is used only in track details mode when the view model has no selection;
    /// every other mode replaces it in the switch.
    /// </summary>
    public async Task<IEnumerable<HeliumArtist>> SelectedArtistsAsync()
    {
        var tracks = _vm.TrackViewMode == TrackViewModes.TrackDetails
            ? TracksControl.GetFilteredTracks()
            : _vm.Tracks != null
                ? _vm.Tracks.ToList()
                : [];

        switch (_vm.TrackViewMode)
        {
            case TrackViewModes.Albums:
                tracks = AlbumsRoot.GetSelectedAlbumTracks();
                break;
            case TrackViewModes.TrackDetails:
                if (_vm.SelectedTracks is { Count: > 0 })
                    tracks = _vm.SelectedTracks;
                break;
            case TrackViewModes.Artists:
                var artists = ArtistsRoot.SelectedArtists();

                // When the grid has no tracks filtered by artist, the artists view's own selection
                // is returned without resolving tracks.
                if (TracksControl.GetFilteredTracksByArtists().Count <= 0)
                    return artists;

                tracks = _vm.Tracks.ToList();
                break;
            case TrackViewModes.AlbumDetails:
                tracks = AlbumDetailsView.SelectedTracks(false);
                break;
            default:
                tracks = [];
                break;
        }

        var heliumArtists = new List<HeliumArtist>();

        var addedIds = new List<int>();

        // A track without an artist list is matched by name, ignoring case, against the artist
        // cache, and the first match is taken. For tracks with an artist list, each id is looked
        // up once, so two tracks sharing artist id 7 add one entry, and ids missing from the cache
        // are skipped.
        foreach (var track in tracks)
        {
            if (track.Artists == null)
            {
                var artist = ArtistCache.Data.Values.FirstOrDefault(x =>
                    x.ArtistName.Equals(track.Artist, StringComparison.CurrentCultureIgnoreCase));

                if (artist != null)
                    heliumArtists.Add(artist);

                continue;
            }

            if (track.Artists == null || track.Artists.Count <= 0) continue;

            foreach (var artist in track.Artists)
            {
                if (addedIds.Contains(artist.ArtistId))
                    continue;

                addedIds.Add(artist.ArtistId);

                var heliumArtist = ArtistCache.GetById(artist.ArtistId);
                if (heliumArtist != null) heliumArtists.Add(heliumArtist);
            }
        }

        return await Task.FromResult(heliumArtists);
    }

    private void GroupingMenuItem_OnClick(object sender, RadRoutedEventArgs e) =>
        TracksControl.GroupingMenuItem_OnClick(sender, e);

    private void ExpandAllGroupsMenuItem_OnClick(object sender, RadRoutedEventArgs e) =>
        TracksControl.ExpandAllGroups();

    private void CollapseAllGroupsMenuItem_OnClick(object sender, RadRoutedEventArgs e) =>
        TracksControl.CollapseAllGroups();

    /// <summary>
    /// Feeds the albums view the grid's filtered tracks when there are any, otherwise every track;
    /// nothing happens while Tracks is null.
    /// </summary>
    public async Task UpdateAlbums()
    {
        if (_vm != null && _vm.Tracks != null)
        {
            var filteredTracks = TracksControl.GetFilteredTracks();
            var alimits = filteredTracks.Count > 0 ? filteredTracks : _vm.Tracks.ToList();
            await AlbumsRoot.UpdateAlbums(alimits);
        }
    }

    /// <summary>
    /// The album data is rebuilt before the views are switched. The visibility switch and the
    /// TrackViewMode change are queued through InvokeOnUiThread after that await.
    /// </summary>
    public async Task ShowAlbumView(TracklistViewModes mode)
    {
        AlbumsRoot.BindInterfaces(this, this);
        await UpdateAlbums();

        GeneralAppHelpers.InvokeOnUiThread(() =>
        {
            AlbumsRoot.SetTemplates(mode);

            WebradioRoot.Visibility = Visibility.Collapsed;
            ContentFilterHost.Visibility = Visibility.Visible;
            TracksGrid.Visibility = Visibility.Collapsed;
            AlbumsRoot.Visibility = Visibility.Visible;
            AlbumDetailsRoot.Visibility = Visibility.Collapsed;
            ArtistsRoot.Visibility = Visibility.Collapsed;
            _vm.TrackViewMode = mode == TracklistViewModes.Cards ? TrackViewModes.Cards : TrackViewModes.Albums;
        });
    }

    /// <summary>
    /// Switches to the grid synchronously and reruns the track filter only when an albums or
    /// artists filter was applied since the last switch.
    /// </summary>
    public void ShowTrackDetails()
    {
        WebradioRoot.Visibility = Visibility.Collapsed;
        ContentFilterHost.Visibility = Visibility.Visible;
        TracksGrid.Visibility = Visibility.Visible;
        AlbumsRoot.Visibility = Visibility.Collapsed;
        AlbumDetailsRoot.Visibility = Visibility.Collapsed;
        ArtistsRoot.Visibility = Visibility.Collapsed;
        _vm.TrackViewMode = TrackViewModes.TrackDetails;
        if (_filterIsDirty || _artistFilterIsDirty)
            _vm.RefreshWithFilter();
        _filterIsDirty = false;
        _artistFilterIsDirty = false;
    }

    /// <summary>
    /// Passes the three quick filter values to the albums view and takes its view of whether a
    /// filter is active. It marks the track filter dirty so the next ShowTrackDetails refilters the
    /// grid.
    /// </summary>
    private void RefreshWithFilterAlbums()
    {
        var sw = new Stopwatch();
        sw.Start();

        AlbumsRoot.SetFilters(_vm.FilterString, _vm.IsFavourite, _vm.RatingFilter);
        _vm.FilterActive = AlbumsRoot.IsFilterActive;

        sw.Restart();
        _filterIsDirty = true;
        AlbumsRoot.Rebind();
    }


    /// <summary>
    /// Only the artists view is rebound here; every other mode is left alone.
    /// </summary>
    public void RefreshData()
    {
        if (_vm.TrackViewMode == TrackViewModes.Artists)
            ArtistsRoot.Rebind();
    }

    /// <summary>
    /// Only the Albums mode reports an album count; cards and the remaining modes use the generic
    /// track status.
    /// </summary>
    public string StatusbarText => TrackViewMode switch
    {
        TrackViewModes.Albums => $"{AlbumsRoot.NumberOfAlbums} {TranslationHelper.GetString("AlbumsLower")} {TranslationHelper.GetString("ShownLower")}",
        _ => GenericStatusbarText
    };

    public string GenericStatusbarText =>
        GeneralAppHelpers.GenericTracklistStatus(TracksControl.RadGridView, NumberOfTracks, GetTotalDuration,
            GetSelectedDuration);

    /// <summary>
    /// Stores the quick tag column width globally and publishes a resize event, which other pages'
    /// OnQuickTagEditorResized handlers use to copy that width.
    /// </summary>
    private void FrameworkElement_OnSizeChanged(object sender, SizeChangedEventArgs e)
    {
        HeliumGlobal.Instance.MyComputerQtWidth = QtColumnDef.ActualWidth;
        EventAggregator.Publish(new QuickTagEditorResizedEvent { NewWidth = (int)GlobalViewStates.ActiveViewType });
    }

    /// <summary>
    /// The saved height is what ApplyContentFilterVisibility gives the row the next time the filter
    /// is shown.
    /// </summary>
    private void ContentFilterSplitter_OnDragCompleted(object sender, DragCompletedEventArgs e)
    {
        HeliumGlobal.Instance.ContentFilterHeight = ContentFilterRowDef.ActualHeight;
    }

    private void OnContentFilterToggled(ContentFilterToggledEvent data)
    {
        ApplyContentFilterVisibility();
    }

    /// <summary>
    /// Track details are not listed because the grid has already applied the criteria itself
    /// through SetContentFilter. The other views are rebuilt from the grid's filtered tracks,
    /// falling back to every track.
    /// </summary>
    private async Task RefreshActiveViewAfterContentFilterChangeAsync()
    {
        switch (_vm.TrackViewMode)
        {
            case TrackViewModes.Albums:
            case TrackViewModes.Cards:
                await UpdateAlbums();
                break;
            case TrackViewModes.Artists:
                await UpdateArtists();
                break;
            case TrackViewModes.AlbumDetails:
            {
                var filteredTracks = TracksControl.GetFilteredTracks();
                var source = filteredTracks.Count > 0
                    ? filteredTracks
                    : (_vm.Tracks?.ToList() ?? []);
                await AlbumDetailsView.Populate(source);
                break;
            }
        }
    }

    /// <summary>
    /// True for album details lists and for playlists that are not smart; a smart playlist, for
    /// example, does support the filter.
    /// </summary>
    private bool ContentFilterUnsupportedInThisView =>
        TracklistType == TracklistType.AlbumDetails
        || (TracklistType == TracklistType.Playlist && !IsSmartPlaylistMode);

    /// <summary>
    /// The filter is shown only when the view supports it and the global setting is on; a stale
    /// source is refreshed at that point. Hiding also sets the row height to zero so the row takes
    /// no space.
    /// </summary>
    private void ApplyContentFilterVisibility()
    {
        if (!ContentFilterUnsupportedInThisView && HeliumGlobal.Instance.ShowContentFilter)
        {
            ContentFilterControl.Visibility = Visibility.Visible;
            ContentFilterSplitter.Visibility = Visibility.Visible;
            ContentFilterRowDef.Height = new GridLength(HeliumGlobal.Instance.ContentFilterHeight);

            if (_contentFilterStale)
            {
                _contentFilterStale = false;
                ContentFilterControl.SourceTracks = _vm.Tracks;
            }
        }
        else
        {
            ContentFilterControl.Visibility = Visibility.Collapsed;
            ContentFilterSplitter.Visibility = Visibility.Collapsed;
            ContentFilterRowDef.Height = new GridLength(0);
        }
    }

    /// <summary>
    /// ForceHideQuickEditor overrides everything. With change true the shared global hidden flag is
    /// flipped first. When the editor is shown, a stored width of 1 or less falls back to 256, so a
    /// stored 0 opens the pane 256 wide.
    /// </summary>
    public void ToggleQuickTagEditor(bool change = true)
    {
        if (ForceHideQuickEditor)
        {
            GridSplitter.Width = 0;
            QtColumnDef.Width = new GridLength(0);
            GridSplitter.Visibility = Visibility.Collapsed;
            LeftPane.Visibility = Visibility.Collapsed;
            return;
        }

        if (change)
            HeliumGlobal.Instance.MyComputerQtHidden = !HeliumGlobal.Instance.MyComputerQtHidden;

        if (HeliumGlobal.Instance.MyComputerQtHidden)
        {
            GridSplitter.Width = 0;
            QtColumnDef.Width = new GridLength(0);
            GridSplitter.Visibility = Visibility.Collapsed;
            LeftPane.Visibility = Visibility.Collapsed;
        }
        else
        {
            GridSplitter.Width = 5;
            var width = HeliumGlobal.Instance.MyComputerQtWidth;
            if (width <= 1)
                width = 256;

            QtColumnDef.Width = new GridLength(width);
            GridSplitter.Visibility = Visibility.Visible;
            LeftPane.Visibility = Visibility.Visible;
        }
    }

    /// <summary>
    /// Releases the grid's items and the albums view's content; the view model's Tracks is not
    /// cleared here.
    /// </summary>
    public void UnloadContent()
    {
        TracksControl.ClearItemsSource();
        AlbumsRoot.UnloadContent();
    }

    public void SetFocusToListView()
    {
        ServiceLocator.Instance.Log.Info("TracksPageUserControl: SetFocusToListView");
        TracksControl.SetFocusToListView();
    }

    /// <summary>
    /// Decided by the mode control's ViewMode rather than the view model's mode: the grid count in
    /// Tracks, 1 in Albums when an album is selected, and 0 otherwise.
    /// </summary>
    public async Task<int> SelectedFilesCountAsync()
    {
        await Task.CompletedTask;

        if (TrackListModeUserControl.ViewMode == TracklistViewModes.Tracks)
            return TracksControl.SelectedItemsCount;

        return TrackListModeUserControl.ViewMode == TracklistViewModes.Albums &&
               AlbumsRoot.SelectedAlbum() != null
            ? 1
            : 0;
    }

    public void SyncSongPositionBar()
    {
    }

    /// <summary>
    /// Albums and album details answer from their own views; every other mode answers from the
    /// grid's item count.
    /// </summary>
    public async Task<bool> ViewHasFilesAsync()
    {
        await Task.CompletedTask;

        if (TrackViewMode == TrackViewModes.Albums) return AlbumsRoot.ViewHasFiles();
        if (TrackViewMode == TrackViewModes.AlbumDetails) return AlbumDetailsView.ViewHasFiles;
        return TracksControl.ItemsCount > 0;
    }

    /// <summary>
    /// In album details mode both the album details view and, when nothing is selected there, the
    /// grid select all their tracks.
    /// </summary>
    public async Task SelectAllFilesIfNoneSelectedAsync()
    {
        if (TrackViewMode == TrackViewModes.AlbumDetails)
            AlbumDetailsView.SelectAllTracks();

        if (TracksControl.SelectedItemsCount == 0)
            TracksControl.SelectAll();

        await Task.CompletedTask;
    }

    public void ToggleMultiselect()
    {
    }

    public static void ChangePicture()
    {
    }

    public static void DownloadPicture()
    {
    }

    public void SetLockMode(bool isLocked)
    {
        TracksControl.SetLockMode(isLocked);
    }

    /// <summary>
    /// The genre is stored by id, or null when no genre is selected.
    /// </summary>
    public void SaveQuickFilter()
    {
        var filterHolder = new TrackQuickFilterHolder
        {
            IsFavourite = FavToggleButton.IsChecked.GetValueOrDefault(),
            Rating = Rating.Value,
            Query = FilterTextBox.Text,
            Genre = _vm.SelectedGenre?.Id
        };

        _vm.SaveQuickFilter(filterHolder);
    }

    /// <summary>
    /// Runs only while the tracks view is active and a saved filter was read. A saved genre id that
    /// is no longer in Genres leaves the current genre selected. The global quick filter string is
    /// cleared afterwards.
    /// </summary>
    private void RestoreQuickFilter()
    {
        if (GlobalViewStates.ActiveViewType != ViewTypes.Tracks)
            return;

        var (filterHolder, success) = TracksVm.RestoreQuickFilter();

        if (!success || filterHolder == null) return;

        // Held while the filters are restored, so only the refresh at the end runs.
        _vm.AvoidRefresh = true;
        Rating.Value = filterHolder.Rating;
        _vm.IsFavourite = filterHolder.IsFavourite;
        FilterTextBox.Text = filterHolder.Query;

        if (_vm.Genres != null && !string.IsNullOrEmpty(filterHolder.Genre))
        {
            var genre = _vm.Genres.FirstOrDefault(x => x.Id == filterHolder.Genre);
            if (genre is not null) _vm.SelectedGenre = genre;
        }
        _vm.AvoidRefresh = false;

        _vm.RefreshWithFilter();
        HeliumGlobal.Instance.TrackViewQuickFilter = string.Empty;
    }

    private void ApplyFilter_OnClick(object sender, RoutedEventArgs e)
    {
        FilterControl.ApplyFilter();
    }

    private void ResetFilter_OnClick(object sender, RoutedEventArgs e)
    {
        FilterControl.ResetFilter();
    }

    /// <summary>
    /// Updates only when the track is both in the cache and in this list; the grid rebind goes
    /// through the UI thread, and album details get the new bpm too.
    /// </summary>
    public void UpdateBpmForTrack(int detailId)
    {
        var t = TrackViewBusiness.FromCacheById(detailId);
        var track = _vm.Tracks?.FirstOrDefault(x => x.DetailId == detailId);

        if (t != null && track != null)
        {
            track.Bpm = t.Bpm;
            GeneralAppHelpers.InvokeOnUiThread(() => Rebind());

            if (_vm.TrackViewMode == TrackViewModes.AlbumDetails)
            {
                AlbumDetailsView.UpdateBpm(detailId, t.Bpm);
            }
        }
    }

    /// <summary>
    /// Unlike the bpm update, this sets the value on the listed track without a rebind.
    /// </summary>
    public void UpdateTemperatureForTrack(int detailId)
    {
        var t = TrackViewBusiness.FromCacheById(detailId);
        var track = _vm.Tracks?.FirstOrDefault(x => x.DetailId == detailId);

        if (t != null && track != null)
            track.Temperature = t.Temperature;
    }

    public void UpdateInitialKeyForTrack(int detailId)
    {
        var t = TrackViewBusiness.FromCacheById(detailId);
        var track = _vm.Tracks?.FirstOrDefault(x => x.DetailId == detailId);

        if (t != null && track != null)
            track.InitialKey = t.InitialKey;
    }

    /// <summary>
    /// Gives every listed track the same rating, then rebinds once.
    /// </summary>
    public void UpdateRatingForTracks(int newRating)
    {
        if (_vm.Tracks == null)
            return;

        foreach (var track in _vm.Tracks)
        {
            track.Rating = newRating;
        }

        Rebind();
    }

    /// <summary>
    /// Reuses the grouping click handler with the matching menu item as sender, the same as picking
    /// that item from the menu.
    /// </summary>
    public void GroupByCd() =>
        GroupingMenuItem_OnClick(CdGrouping, new RadRoutedEventArgs());

    public void RemoveGrouping() =>
        GroupingMenuItem_OnClick(NoGrouping, new RadRoutedEventArgs());

    public void AutoSizeColumns() =>
        TracksControl.AutoSizeColumns();

    public void ToggleEditMode()
    {
        _vm.ToggleEditModeCommand.Execute(null);
    }

    private void AutoSizeRadMenuItem_OnClick(object sender, RadRoutedEventArgs e) => TracksControl.AutoSizeColumns();

    private void VisualFields_OnClick(object sender, RadRoutedEventArgs e)
    {
        AlbumDetailsOptionsWindow.ShowOptions();
    }

    /// <summary>
    /// Applies the global hyperlink, genre and column filter settings; UpdateGenreColumn then
    /// performs the rebind.
    /// </summary>
    public void UpdateOptions()
    {
        _vm.HyperlinksEnabled = !HeliumGlobal.Instance.DisableHyperlinksInTracklists;
        _vm.GenreIsSingleLine = HeliumGlobal.Instance.GenreIsSingleLine;
        TracksControl.ShowColumnFilters(HeliumGlobal.Instance.ShowColumnFilters);
        UpdateGenreColumn();
    }

    /// <summary>
    /// Lays the web radio panel over the page and hides the mode control and content filter;
    /// RestoreTrackMode reverses this.
    /// </summary>
    public void SetWebradioMode()
    {
        WebradioRoot.Visibility = Visibility.Visible;
        ContentFilterHost.Visibility = Visibility.Collapsed;
        TrackListModeUserControl.Visibility = Visibility.Collapsed;
        WebradioRoot.CreateChannels();
    }

    /// <summary>
    /// Hides every view, then shows only the one matching the current TrackViewMode, and re-checks
    /// the content filter.
    /// </summary>
    public void RestoreTrackMode()
    {
        TrackListModeUserControl.Visibility = Visibility.Visible;
        WebradioRoot.Visibility = Visibility.Collapsed;
        ContentFilterHost.Visibility = Visibility.Visible;
        TracksGrid.Visibility = Visibility.Collapsed;
        AlbumsRoot.Visibility = Visibility.Collapsed;
        AlbumDetailsRoot.Visibility = Visibility.Collapsed;
        ArtistsRoot.Visibility = Visibility.Collapsed;

        switch (_vm.TrackViewMode)
        {
            case TrackViewModes.TrackDetails:
                TracksGrid.Visibility = Visibility.Visible;
                break;
            case TrackViewModes.Albums:
            case TrackViewModes.Cards:
                AlbumsRoot.Visibility = Visibility.Visible;
                break;
            case TrackViewModes.AlbumDetails:
                AlbumDetailsRoot.Visibility = Visibility.Visible;
                break;
            case TrackViewModes.Artists:
                ArtistsRoot.Visibility = Visibility.Visible;
                break;
        }

        ApplyContentFilterVisibility();
    }

    public async Task RefreshWebradioChannelsAsync()
    {
        await WebradioRoot.RefreshWebradioChannelsAsync();
    }

    private void FilterWebRadioChannels()
    {
        WebradioRoot.FilterWebRadioChannels(_vm.FilterString);
    }

    public async Task SavePlsAsync(int id)
    {
        await _vm.SavePlsAsync(id);
    }

    public string SelectedFolder => string.Empty;

    /// <summary>
    /// After a menu item click, closes the drop-down button that contains it, or the button itself
    /// when it was the source.
    /// </summary>
    private void DDButtonBase_OnClick(object sender, RoutedEventArgs e)
    {
        var parent = (e.Source as RadMenuItem)?.ParentOfType<RadDropDownButton>();
        if (parent == null && e.Source is RadDropDownButton btn)
            parent = btn;
        if (parent != null)
            parent.IsOpen = false;
    }

    public void UndoChanges()
    {
    }

    /// <summary>
    /// Set by BackingOptionsClick just before the menu opens, then read and cleared by the Opening
    /// handler, so it applies to that one opening only.
    /// </summary>
    private bool _trackDetailsMenuFromBackingPanel;

    /// <summary>
    /// Opened from the backing panel, the menu disables autosize and hides grouping and visual
    /// fields. Otherwise autosize is enabled only in track details and visual fields appear only in
    /// album details.
    /// </summary>
    private void TrackDetailsMenu_Opening(object sender, RadRoutedEventArgs e)
    {
        var fromBacking = _trackDetailsMenuFromBackingPanel;
        _trackDetailsMenuFromBackingPanel = false;

        AutoSizeItem.IsEnabled = !fromBacking && _vm.TrackViewMode == TrackViewModes.TrackDetails;
        GroupingMenuItem.Visibility = fromBacking ? Visibility.Collapsed : Visibility.Visible;
        var showVisualFields = !fromBacking && _vm.TrackViewMode == TrackViewModes.AlbumDetails;
        VisualFields.Visibility = showVisualFields ? Visibility.Visible : Visibility.Collapsed;
    }

    /// <summary>
    /// The backing edit panel takes the place of the filter panel and the mode control.
    /// </summary>
    public void ToggleBackingPanel(bool isVisible)
    {
        BackingEditPanel.Visibility = isVisible ? Visibility.Visible : Visibility.Collapsed;
        FilterPanel.Visibility = isVisible ? Visibility.Collapsed : Visibility.Visible;
        TrackListModeUserControl.Visibility = isVisible ? Visibility.Collapsed : Visibility.Visible;
    }

    public void BackingTrackListControlVisibility(bool isVisible)
    {
        BackingTrackListModeUserControl.Visibility = isVisible ? Visibility.Visible : Visibility.Collapsed;
    }

    /// <summary>
    /// The views are switched first; with no tracks, population is skipped and the album details
    /// view keeps its previous content.
    /// </summary>
    public async Task ShowAlbumDetails()
    {
        WebradioRoot.Visibility = Visibility.Collapsed;
        ContentFilterHost.Visibility = Visibility.Visible;
        TracksGrid.Visibility = Visibility.Collapsed;
        AlbumsRoot.Visibility = Visibility.Collapsed;
        AlbumDetailsRoot.Visibility = Visibility.Visible;
        ArtistsRoot.Visibility = Visibility.Collapsed;
        _vm.TrackViewMode = TrackViewModes.AlbumDetails;

        if (_vm.Tracks == null || _vm.Tracks.Count == 0) return;
        var filteredTracks = TracksControl.GetFilteredTracks();
        await AlbumDetailsView.Populate(filteredTracks.Count > 0 ? filteredTracks : _vm.Tracks.ToList());
    }

    /// <summary>
    /// Rebinds without reindexing or clearing, and only while the play queue is the active view.
    /// </summary>
    private void OnRefreshPlayqueue(RefreshPlayqueueEvent data)
    {
        if (GlobalViewStates.ActiveViewType == ViewTypes.PlayQueue)
            GeneralAppHelpers.InvokeOnUiThread(() => Rebind(false, false));
    }

    private void OnBpmUpdated(BpmUpdatedEvent data)
    {
        UpdateBpmForTrack(data.DetailId);
    }

    private void OnTemperatureUpdated(TemperatureUpdatedEvent data)
    {
        UpdateTemperatureForTrack(data.DetailId);
    }

    private void OnAdvancedFilterToggled(AdvancedFilterToggledEvent data)
    {
        HideShowFilter();
    }

    /// <summary>
    /// A null event is ignored. In album details, the current track's id, or -1 when nothing is
    /// playing, is passed with the changed id.
    /// </summary>
    private void OnRatingChanged(RatingChangedEvent data)
    {
        if (data == null) return;

        _vm.UpdateRatingForTrack(data.DetailId);
        GeneralAppHelpers.InvokeOnUiThread(() => Rebind());

        if (_vm.TrackViewMode == TrackViewModes.AlbumDetails)
        {
            var currentId = _player.CurrentTrack?.DetailId ?? -1;
            AlbumDetailsView.UpdateRating(data.DetailId, currentId);
        }
    }

    /// <summary>
    /// A null Genres list means the view model has not loaded yet, so it is refreshed before the
    /// genre is applied.
    /// </summary>
    private async Task OnGenreSelected(GenreSelectedEvent data)
    {
        if (_vm.Genres == null)
        {
            await _vm.Refresh();

            _vm.SetFilterGenre(data.Genre);
            GeneralAppHelpers.GetMainWindow.EnableNavigationButtons(true);
        }
        else
        {
            _vm.SetFilterGenre(data.Genre);
            GeneralAppHelpers.GetMainWindow.EnableNavigationButtons(true);
        }
    }

    /// <summary>
    /// Rebinds with clear set to false after the play count change.
    /// </summary>
    private void OnPlaycounterUpdated(PlaycounterUpdatedEvent data)
    {
        _vm.PlayCounterUpdated(data.DetailId, data.Timestamp, data.PlaycounterValue);
        GeneralAppHelpers.InvokeOnUiThread(() => Rebind(clear:false));
    }

    /// <summary>
    /// In playlist lists a drop changes the order, so the playlist is marked dirty, reindexed and
    /// its grid items refreshed.
    /// </summary>
    private void OnDropOperationCompleted(DropOperationCompletedEvent data)
    {
        if (GlobalViewStates.ActiveViewType == ViewTypes.Tracks)
            GeneralAppHelpers.InvokeOnUiThread(() => Rebind());

        if (_vm.TracklistType == TracklistType.Playlist)
        {
            _vm.IsDirty = true;
            _vm.Reindex();
            TracksControl.RadGridView.Items.Refresh();
        }
    }

    /// <summary>
    /// Reapplies every option that affects the grid, refilters, recalculates the filter visibility
    /// and rebinds shortcuts.
    /// </summary>
    private void OnOptionsUpdated(OptionsUpdatedEvent data)
    {
        _vm.HyperlinksEnabled = !HeliumGlobal.Instance.DisableHyperlinksInTracklists;
        _vm.GenreIsSingleLine = HeliumGlobal.Instance.GenreIsSingleLine;
        TracksPageHelper.UpdateColumnNames(TracksControl.RadGridView);
        _vm.RefreshWithFilter();
        HideShowFilter();
        TracksControl.ShowColumnFilters(HeliumGlobal.Instance.ShowColumnFilters);
        BindShortCuts();
    }

    private void OnColVolUpdated(ColVolUpdatedEvent data)
    {
        FilterControl.RefreshCollections();
    }

    private void OnAlbumImagePasted(AlbumImagePastedEvent data)
    {
        if (_vm.TrackViewMode == TrackViewModes.AlbumDetails)
        {
            AlbumDetailsView.PastePicture(data.AlbumId);
        }
    }

    /// <summary>
    /// The grid update is queued on the UI thread; album details are updated as well while a track
    /// is playing.
    /// </summary>
    private void OnFavouriteChanged(TrackFavouriteChangedEvent data)
    {
        GeneralAppHelpers.InvokeOnUiThread(() =>
        {
            if (data != null) UpdateFavourite(data.DetailId, data.IsFavourite);
            Rebind();
            TracksControl.RadGridView.Items.Refresh();
        });

        if (_vm.TrackViewMode == TrackViewModes.AlbumDetails && _player.CurrentTrack is not null)
        {
            AlbumDetailsView.UpdateFavourite(data.DetailId, data.IsFavourite);
        }
    }

    private void OnFilesTagged(FilesTaggedEvent data)
    {
        GeneralAppHelpers.InvokeOnUiThread(RefreshItems);
    }

    private void OnAlbumCollectionChanged(AlbumCollectionChangedEvent data)
    {
        AlbumCollectionChanged(data.AlbumId);
    }

    private void OnAlbumCollectionChangedUpdatedIdOnly(AlbumCollectionChangedUpdatedIdOnlyEvent data)
    {
        AlbumCollectionChangedUpdateIdOnly(data.AlbumId);
    }

    private void OnAlbumCollectionsChanged(AlbumCollectionsChangedEvent data)
    {
        AlbumsRoot.AlbumCollectionsChanged();
    }

    private void OnTracksRemoved(TracksRemovedEvent data)
    {
        // After a sort the grid shows an ordered copy of the list, which the removal does not reach
        // until the items are read again.
        GeneralAppHelpers.InvokeOnUiThread(() =>
        {
            TracksControl.RefreshGridViewItems();
            Rebind();
        });

        if (_vm.TrackViewMode == TrackViewModes.AlbumDetails && _player.CurrentTrack is not null)
        {
            AlbumDetailsView.UpdateFavourite(-1, _player.CurrentTrack.IsFavourite);
        }
    }

    /// <summary>
    /// Outside the tracks view, reapplies the saved shown or hidden state without flipping it.
    /// </summary>
    private void OnQuickTagEditorChanged(QuickTagEditorChangedEvent data)
    {
        if (GlobalViewStates.ActiveViewType != ViewTypes.Tracks)
            ToggleQuickTagEditor(false);
    }

    /// <summary>
    /// Ignored in the tracks view and in embedded playlists; otherwise copies the stored quick tag
    /// width.
    /// </summary>
    private void OnQuickTagEditorResized(QuickTagEditorResizedEvent data)
    {
        if (GlobalViewStates.ActiveViewType == ViewTypes.Tracks || IsEmbeddedPls)
            return;
        QtColumnDef.Width = new GridLength(HeliumGlobal.Instance.MyComputerQtWidth);
    }

    /// <summary>
    /// Refills the quick tag editor after its template changed.
    /// </summary>
    private void OnQuickTagEditorTemplateChanged(QuickTagEditorTemplateChangedEvent data)
    {
        QuickTagUserControl.Populate();
    }

    /// <summary>
    /// Passed on only while the artists view is shown.
    /// </summary>
    private void OnArtistImagePasted(ArtistImagePastedEvent data)
    {
        if (_vm.TrackViewMode == TrackViewModes.Artists)
            ArtistsRoot.OnArtistImagePasted(data);
    }

    /// <summary>
    /// Clears the quick filters, the advanced filter and the global filter while BlockRefresh holds
    /// off refreshes. The ids come from the source view model, or this one. When no id list is
    /// returned, TopRated falls back to a 4.5 rating filter, Favourites to the favourite flag, and
    /// any other filter adds no restriction. An id list instead replaces Tracks after the refresh:
    /// ids {3, 8} keep only those two tracks.
    /// </summary>
    public void ApplyInsightsFilter(TrackInsightsFilter filter, TracksVm sourceVm)
    {
        var src = sourceVm ?? _vm;

        _vm.BlockRefresh = true;

        Rating.Value = 0;
        _vm.IsFavourite = false;
        _vm.RatingFilter = 0;
        FilterTextBox.Text = string.Empty;
        _vm.FilterString = string.Empty;
        if (_vm.Genres is { Count: > 0 }) _vm.SelectedGenre = _vm.Genres[0];
        FilterControl.ResetFilter();
        HeliumGlobal.Instance.ActiveTrackFilter = string.Empty;

        var ids = src.GetInsightsFilterTrackIds(filter);
        if (ids == null)
        {
            switch (filter)
            {
                case TrackInsightsFilter.TopRated:
                    _vm.RatingFilter = 4.5;
                    Rating.Value = 4.5;
                    break;

                case TrackInsightsFilter.Favourites:
                    _vm.IsFavourite = true;
                    break;
            }
        }

        _vm.BlockRefresh = false;
        _vm.RefreshWithFilter();

        if (ids != null)
        {
            var idSet = new HashSet<int>(ids);
            _vm.Tracks = new ObservableCollection<HeliumTrack>(
                _vm.Tracks.Where(t => idSet.Contains(t.DetailId)));
            TracksControl.SetItemSource(_vm.Tracks);
            Rebind();
        }
    }

    /// <summary>
    /// Only the artists view is refreshed, and only while it is shown.
    /// </summary>
    private async Task OnMultipleArtistsEdited(MultipleArtistsEditedEvent data)
    {
        if (_vm.TrackViewMode == TrackViewModes.Artists)
            await ArtistsRoot.RefreshWithFilter();
    }

    /// <summary>
    /// Feeds the artists view the grid's filtered tracks when there are any, otherwise every track;
    /// nothing happens while Tracks is null.
    /// </summary>
    public async Task UpdateArtists()
    {
        if (_vm != null && _vm.Tracks != null)
        {
            var filteredTracks = TracksControl.GetFilteredTracks();
            var items = filteredTracks.Count > 0 ? filteredTracks : _vm.Tracks.ToList();
            await ArtistsRoot.UpdateArtists(items);
        }
    }

    /// <summary>
    /// Applies the quick filter values to the artists view and marks the artist filter dirty, so
    /// the next ShowTrackDetails refilters the grid.
    /// </summary>
    private async Task RefreshWithFilterArtistsAsync()
    {
        await ArtistsRoot.RefreshWithFilterArtistsAsync(_vm.FilterString, _vm.IsFavourite, _vm.RatingFilter);
        _vm.FilterActive = ArtistsRoot.FilterActive;

        _artistFilterIsDirty = true;
        ArtistsRoot.Rebind();
    }

    /// <summary>
    /// As with ShowAlbumView, the artist data is rebuilt before the visibility switch and
    /// TrackViewMode change are queued on the UI thread.
    /// </summary>
    private async Task ShowArtists()
    {
        ArtistsRoot.BindInterfaces(this, this);
        await UpdateArtists();

        GeneralAppHelpers.InvokeOnUiThread(() =>
        {
            WebradioRoot.Visibility = Visibility.Collapsed;
            ContentFilterHost.Visibility = Visibility.Visible;
            TracksGrid.Visibility = Visibility.Collapsed;
            AlbumsRoot.Visibility = Visibility.Collapsed;
            AlbumDetailsRoot.Visibility = Visibility.Collapsed;
            ArtistsRoot.Visibility = Visibility.Visible;
            _vm.TrackViewMode = TrackViewModes.Artists;
        });
    }

    public void SetReadOnlyMode()
    {
        TracksControl.SetReadOnlyMode();
    }

    /// <summary>
    /// Opens the shared options menu at the clicked button; the backing variant below first sets
    /// the flag the Opening handler reads.
    /// </summary>
    private void OptionsClick(object sender, RoutedEventArgs e)
    {
        if (sender is not Button btn) return;
        TrackDetailsMenu.PlacementTarget = btn;
        TrackDetailsMenu.IsOpen = true;
    }

    private void BackingOptionsClick(object sender, RoutedEventArgs e)
    {
        if (sender is not Button btn) return;
        _trackDetailsMenuFromBackingPanel = true;
        TrackDetailsMenu.PlacementTarget = btn;
        TrackDetailsMenu.IsOpen = true;
    }

}
