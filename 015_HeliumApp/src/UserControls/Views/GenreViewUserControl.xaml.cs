/*
 * Drives the genre browsing page: a list of genres and styles on the left, and tabbed artist,
 * album, track, connections and insight panels for the selected item on the right. Selecting an
 * entry in GenreListbox runs UpdateResults, which asks the page, artist and album view models to
 * load data for that genre or style and then picks which tab to show. Each Show* method keeps
 * exactly one tab button selected and one panel visible, records the tab in `_vm.ActiveView`, and
 * writes it to the navigation stack. Aggregator events rebuild the genre caches and reload the
 * list when the library changes. Loaded and Unloaded attach and detach the filter debounce timer
 * and the album drag handlers.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Interfaces.Models;
using Helium.App.Classes;
using Helium.App.Dal.Interfaces;
using Helium.App.Features.ContextMenuDesigner;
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
using Helium.Business;
using Helium.Business.Interfaces;
using Helium.Core.Utils;
using Telerik.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.DragDrop;
using Helium.Models;


namespace Helium.App.UserControls.Views;

public partial class GenreViewUserControl : HelpBaseUserControl, ISelectFile, IActiveView, IActiveVm, IStatusbar,
    IContentUnloader, IEventAwareControl
{
    /// <summary>
    /// Track list hosted in MainContentPresenter as the Tracks tab; the constructor hides its own
    /// filter control and apply button.
    /// </summary>
    private readonly TracksPageUserControl _tracksPage = new("GenrePage");
    /// <summary>
    /// View model of the album panel and DataContext of AlbumsRoot; it supplies the Albums
    /// collection and the commands used by shortcuts, menus and CommandByKey.
    /// </summary>
    private readonly AlbumViewModel _albumVm;

    /// <summary>
    /// View model of the artist panel and DataContext of ArtistRoot; it supplies the Artists
    /// collection and the artist commands.
    /// </summary>
    private readonly ArtistViewVm _artistVm;
    /// <summary>
    /// Set on the first Loaded so the genre list is fetched only once there; GlobalRefreshAsync
    /// does nothing until this is true.
    /// </summary>
    private bool _isLoaded;

    /// <summary>
    /// Page view model and DataContext of the control; it holds the genre and style list, the
    /// selected item, the active tab, the tracks, the selected album and the filter string.
    /// </summary>
    private readonly GenrePageVm _vm = new();
    /// <summary>
    /// Debounces the filter box: every keystroke with three or more characters restarts it, and its
    /// tick applies the filter once.
    /// </summary>
    private readonly DispatcherTimer _timer;

    /// <summary>
    /// Genre name to select on the next Loaded; GenrePage_OnLoaded matches it case-insensitively
    /// against genre items only and then empties it so a later load does not select it again.
    /// </summary>
    public string LoadGenre;

    public ViewModelBase ViewModel { get; }

    public GenrePageVm Vm => _vm;

    public string SelectedFolder => string.Empty;

    /// <summary>
    /// This and the following service properties resolve from ServiceLocator.Instance on every
    /// read; nothing is cached in this control.
    /// </summary>
    private IEventAggregator EventAggregator => ServiceLocator.Instance.EventAggregator;

    private IAlbumViewBusiness AlbumViewBusiness => ServiceLocator.Instance.AlbumViewBusiness;

    private static INavigationStack NavigationStack => ServiceLocator.Instance.Resolve<INavigationStack>();

    private IImLog Log => ServiceLocator.Instance.Log;

    private static IFromGenerator FromGenerator => ServiceLocator.Instance.Resolve<IFromGenerator>();

    private static IConnectionProps ConnectionProps => ServiceLocator.Instance.Resolve<IConnectionProps>();

    private static IHeliumGenreCache GenreCache => ServiceLocator.Instance.Resolve<IHeliumGenreCache>();

    private static IHeliumGenreStyleCache GenreStyleCache => ServiceLocator.Instance.Resolve<IHeliumGenreStyleCache>();

    public GenreViewUserControl()
    {
        InitializeComponent();

        // Artist ViemModel setup
        _artistVm = new ArtistViewVm();
        // The artist view model reports only a new image path, so the redraw is applied to
        // whichever artist is currently selected in the list.
        _artistVm.UpdateItemSourceAction += newImagePath
            => ArtistsListBox.RefreshItem(ArtistsListBox.SelectedArtist(), newImagePath);

        _artistVm.ScrollToArtistAction = InternalScrollToArtist;

        ArtistRoot.DataContext = _artistVm;
        // The first argument is null, and this control is handed to the view model as the second.
        _artistVm?.BindInterfaces(null, this);

        // Album ViewModel setup
        _albumVm = new AlbumViewModel();
        // The album is looked up by id in the current Albums collection; an id not in the
        // collection passes null to RefreshItem.
        _albumVm.RedrawItemAction += (int id, string newImagePath)
            => AlbumsListBox.RefreshItem(_albumVm.Albums.FirstOrDefault(x => x.AlbumId == id), newImagePath);

        // The argument is ignored and every visible album item is redrawn.
        _albumVm.RedrawParentAction += _ => AlbumsListBox.RefreshItems();

        AlbumsRoot.DataContext = _albumVm;
        _albumVm?.BindInterfaces(null, this);

        // ArtistRoot and AlbumsRoot keep the view models set above, so only bindings outside those
        // two subtrees resolve against `_vm`.
        DataContext = _vm;

        // Tracks setup
        _tracksPage.NoViewChangeEvent = true;
        MainContentPresenter.Content = _tracksPage;

        AlbumsListBox.AlbumSelectedAction += OnAlbumSelectedAction;
        AlbumsListBox.GetAlbumByExpression += OnGetAlbumByExpression;
        // Must run after `_albumVm` exists, because the menu is built around its
        // ContextMenuHandlerCommand.
        RebuildContextenu();
        ArtistsListBox.ArtistSelectedAction += OnArtistSelectedAction;
        ArtistsListBox.GetArtistByExpression += OnGetArtistByExpression;
        ArtistsListBox.BuildArtistsMenuAction += OnBuildArtistsMenuAction;

        // A stored width under 10 falls back to 224; for example, a stored 0 gives 224 and a
        // stored 300 is used as is.
        var width = HeliumGlobal.Instance.GenresLeftSidebarWidth;
        if (width < 10) width = 224;

        LSB.Width = new GridLength(width);

        ArtistsButton.OnSelected += (_, _) => ShowArtists();
        AlbumsButton.OnSelected += (_, _) => ShowAlbums();
        TracksButton.OnSelected += (_, _) => ShowTracks();
        // The Task returned by the async Show methods is not awaited here, so the button handler
        // returns before the data has loaded.
        ConnectionsButton.OnSelected += (_, _) => ShowConnectionsAsync();
        InsightButton.OnSelected += (_, _) => ShowGenreInsightAsync();

        // Routes the page-level change-picture command to the active tab: the Artists tab uses the
        // artist selected in the list, the Albums tab uses `_vm.SelectedAlbum` (its id may be
        // null), and the other tabs do nothing.
        _vm.ChangeSelectedPictureAction += () =>
        {
            if (ArtistsButton.IsSelected)
            {
                var artist = ArtistsListBox.SelectedArtist();
                if (artist != null) _artistVm.ChangeArtistPictureCommand.Execute(artist.ArtistId);
            }
            else if (AlbumsButton.IsSelected)
            {
                _albumVm.ChangePictureCommand.Execute(_vm.SelectedAlbum?.AlbumId);
            }
        };

        // Same routing as above, for downloading a picture instead of choosing one.
        _vm.DownloadSelectedPictureAction += () =>
        {
            if (ArtistsButton.IsSelected)
            {
                var artist = ArtistsListBox.SelectedArtist();
                if (artist != null) _artistVm.DownloadArtistPictureCommand.Execute(artist.ArtistId);
            }
            else if (AlbumsButton.IsSelected)
            {
                _albumVm.DownloadAlbumPictureCommand.Execute(_vm.SelectedAlbum?.AlbumId);
            }
        };

        _albumVm.SetFocusToListBoxAction += () => { AlbumsListBox.SetFocusToListbox(); };

        _artistVm.SetFocusToListBoxAction += () => { ArtistsListBox.SetFocusToListbox(); };

        // Runs after both view models exist, because the key maps capture their command instances.
        BindShortCuts();

        _timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(650) };
        _timer.Tick += OnTimerTick;

        _vm.RestoreFilterFocusAction = () => FilterTextBox.Focus();

        _tracksPage.TracksControl.SetTag("GenreView");
        _tracksPage.FilterControl.Visibility = Visibility.Hidden;
        _tracksPage.ApplyButton.Visibility = Visibility.Hidden;

        FilterControl.HorisontalFilterView = HorisontalFilterView.Genres;
        // Saves the filter to the genres filter file, publishes it in HeliumGlobal, and reloads
        // the genre list; UpdateResults later reads ActiveGenreFilter from HeliumGlobal when it
        // loads artists and albums.
        FilterControl.ApplyFilterAction += async filter =>
        {
            FilterControl.SaveFilter(TalrofenHelpers.GenresFilterFile);
            HeliumGlobal.Instance.ActiveGenreFilter = filter;
            await RefreshAsync();
        };

        // Saves the filter state and clears the global genre filter to an empty string before
        // reloading the list.
        FilterControl.ResetFilterAction += async () =>
        {
            FilterControl.SaveFilter(TalrofenHelpers.GenresFilterFile);
            HeliumGlobal.Instance.ActiveGenreFilter = string.Empty;
            await RefreshAsync();
        };

        // Restores the saved genre filter into the control when the page is created.
        FilterControl.LoadFilter(TalrofenHelpers.GenresFilterFile);

        HideShowFilter();
        _tracksPage.ViewHasSimpleFilter = true;

        // These handlers are also removed on Unloaded; GenrePage_OnLoaded removes and re-adds them
        // so each stays attached exactly once.
        DragDropManager.AddDragInitializeHandler(AlbumsListBox, OnDragInit);
        DragDropManager.AddGiveFeedbackHandler(AlbumsListBox, OnGiveFeedback);

        ApplyTemplates();
        Unloaded += GenreViewUserControl_Unloaded;
    }

    /// <summary>
    /// Builds the album context menu from the album menu file and attaches it to the inner list of
    /// AlbumsListBox; it runs at construction and again on AlbumViewContextMenuChangedEvent.
    /// </summary>
    private void RebuildContextenu()
    {
        var m = ContextMenuBuilder.Build(
            TalrofenHelpers.AlbumContextMenuFile,
            _albumVm.ContextMenuHandlerCommand,
            ContextMenuTypes.AlbumView,
            AlbumMenuOpeningAction);

        RadContextMenu.SetContextMenu(AlbumsListBox.AlbumsListBox, m);
    }

    /// <summary>
    /// Runs each time the menu opens. The selection is copied first so that EnableAlbumItems and
    /// StampAlbumId both see the album that was right-clicked.
    /// </summary>
    private void AlbumMenuOpeningAction(RadContextMenu menu)
    {
        // Sync selection from the thumb list: views don't share a VM for displayed album
        _vm.SelectedAlbum = AlbumsListBox.SelectedItem();

        ContextMenuBuilder.EnableAlbumItems(
            menu,
            _albumVm.ContextMenuHandlerCommand,
            _vm.SelectedAlbumId,
            true,
            false);

        menu.StampAlbumId(_vm.SelectedAlbumId);
    }

    private void GenreViewUserControl_Unloaded(object sender, RoutedEventArgs e)
    {
        // Stop the debounce timer and detach the drag handlers when unloaded; Loaded attaches the
        // timer and the drag handlers again.
        _timer.Stop();
        _timer.Tick -= OnTimerTick;

        DragDropManager.RemoveDragInitializeHandler(AlbumsListBox, OnDragInit);
        DragDropManager.RemoveGiveFeedbackHandler(AlbumsListBox, OnGiveFeedback);
    }

    /// <summary>
    /// Type-ahead lookup: returns the first album in collection order whose name starts with the
    /// typed text, ignoring case in the current culture, or null when none does.
    /// </summary>
    private HeliumAlbum OnGetAlbumByExpression(string expression)
    {
        return _albumVm.Albums
            .FirstOrDefault(x => x.AlbumName.StartsWith(expression, true, CultureInfo.CurrentCulture));
    }

    /// <summary>
    /// Both view models are updated: the page model drives drag, the menus and the shortcut
    /// routing, while the album model drives its own commands.
    /// </summary>
    private void OnAlbumSelectedAction(HeliumAlbum album)
    {
        _vm.SelectedAlbum = album;
        _albumVm.SelectedAlbum = album;
    }

    /// <summary>
    /// Each menu item's click goes to ArtistRadMenuItem_OnClick, which dispatches on the item's
    /// integer Tag.
    /// </summary>
    private void OnBuildArtistsMenuAction(HeliumArtist artist, RadContextMenu menu)
    {
        MenuBuilder.BuildArtistsMenu(menu, ArtistRadMenuItem_OnClick);
    }

    /// <summary>
    /// Same prefix lookup as for albums, over the current Artists collection.
    /// </summary>
    private HeliumArtist OnGetArtistByExpression(string expression)
    {
        return _artistVm.Artists
            .FirstOrDefault(x => x.ArtistName.StartsWith(expression, true, CultureInfo.CurrentCulture));
    }

    private void OnArtistSelectedAction(HeliumArtist artist)
    {
    }

    private void ApplyTemplates()
    {
        AlbumsListBox.ApplyTemplates();
        ArtistsListBox.ApplyTemplates();
    }

    /// <summary>
    /// The constructor does not call this, so no aggregator handlers run until it is called.
    /// Handlers that return a Task are registered with SubscribeAsync; the rest are registered with
    /// Subscribe.
    /// </summary>
    public void SubscribeToEvents()
    {
        EventAggregator.Subscribe<BpmUpdatedEvent>(OnBpmUpdated);
        EventAggregator.Subscribe<AdvancedFilterToggledEvent>(OnAdvancedFilterToggled);
        EventAggregator.SubscribeAsync<RefreshGenreViewEvent>(OnRefreshGenreView);
        EventAggregator.Subscribe<GenreSelectedEvent>(OnGenreSelected);
        EventAggregator.SubscribeAsync<DatabaseUpdatedEvent>(OnDatabaseUpdated);
        EventAggregator.Subscribe<DropOperationCompletedEvent>(OnDropOperationCompleted);
        EventAggregator.SubscribeAsync<OptionsUpdatedEvent>(OnOptionsUpdated);
        EventAggregator.Subscribe<ColVolUpdatedEvent>(OnColVolUpdated);
        EventAggregator.Subscribe<RedrawAlbumViewEvent>(OnRedrawAlbumView);
        EventAggregator.Subscribe<AlbumCollectionChangedEvent>(OnAlbumCollectionChanged);
        EventAggregator.Subscribe<AlbumCollectionChangedUpdatedIdOnlyEvent>(OnAlbumCollectionChangedUpdatedIdOnly);
        EventAggregator.SubscribeAsync<FilesAddedEvent>(OnFilesAdded);
        EventAggregator.Subscribe<AlbumCollectionsChangedEvent>(OnAlbumCollectionsChanged);
        EventAggregator.SubscribeAsync<TracksRemovedEvent>(OnTracksRemoved);
        EventAggregator.Subscribe<QuickTagEditorChangedEvent>(OnQuickTagEditorChanged);
        EventAggregator.Subscribe<QuickTagEditorResizedEvent>(OnQuickTagEditorResized);
        EventAggregator.Subscribe<QuickTagEditorTemplateChangedEvent>(OnQuickTagEditorTemplateChanged);
        EventAggregator.Subscribe<AlbumViewContextMenuChangedEvent>(OnAlbumViewContextMenuChanged);
        EventAggregator.Subscribe<AlbumPictureChangedEvent>(OnAlbumPictureChanged);
    }

    private void OnAlbumViewContextMenuChanged(AlbumViewContextMenuChangedEvent @event)
    {
        RebuildContextenu();
    }

    /// <summary>
    /// The picture path comes from the album cache. An album missing from the cache is ignored;
    /// otherwise the redraw goes through the same RedrawItemAction path as the view model's own
    /// picture changes.
    /// </summary>
    private void OnAlbumPictureChanged(AlbumPictureChangedEvent e)
    {
        var album = AlbumViewBusiness.AlbumFromCache(e.AlbumId);
        if (album is null) return;

        _albumVm.RedrawItemAction?.Invoke(e.AlbumId, album.AlbumImage);
    }

    public void RebindHard()
    {
        _tracksPage.RebindHard();
    }

    /// <summary>
    /// Exactly one of the simple toolbar and the advanced filter panel is visible, chosen by the
    /// global ShowAdvancedFilters flag.
    /// </summary>
    private void HideShowFilter()
    {
        var adv = HeliumGlobal.Instance.ShowAdvancedFilters;

        SimpleToolbar.Visibility = adv ? Visibility.Hidden : Visibility.Visible;
        FilterPanel.Visibility = adv ? Visibility.Visible : Visibility.Hidden;
    }

    /// <summary>
    /// The drag payload is every track of the single selected album, labelled with
    /// AlbumNameWithArtist. Without a selected album, or when the track query returns null, no drag
    /// data is set.
    /// </summary>
    private void OnDragInit(object sender, DragInitializeEventArgs e)
    {
        if (_vm.SelectedAlbum != null)
        {
            var r = AlbumViewBusiness.GetTracksForAlbum(_vm.SelectedAlbum.AlbumId);
            if (r != null)
                GeneralAppHelpers.OnDragInit(e, r.ToList(), _vm.SelectedAlbum.AlbumNameWithArtist);
        }
    }

    private static void OnGiveFeedback(object sender, Telerik.Windows.DragDrop.GiveFeedbackEventArgs e)
    {
        GeneralAppHelpers.OnGiveFeedback(e);
    }

    /// <summary>
    /// Clears this control's input bindings, then maps nine album commands onto AlbumsListBox and
    /// the two picture commands onto ArtistsListBox. It runs again on OptionsUpdatedEvent so that
    /// remapped keys take effect.
    /// </summary>
    private void BindShortCuts()
    {
        InputBindings.Clear();

        KeyMapper.MapCommandToKeys(AlbumsListBox, new Dictionary<AvailableKeyCommands, RelayCommand>
        {
            { AvailableKeyCommands.TagEditor, _albumVm.TagEditorCommand },
            { AvailableKeyCommands.AdvancedTagEditor, _albumVm.AteCommand },
            { AvailableKeyCommands.DefaultTagEditor, _albumVm.DefaultTagEditorCommand },
            { AvailableKeyCommands.PlayNow, _albumVm.PlayCommand },
            { AvailableKeyCommands.QueueNext, _albumVm.EnqueueNextCommand },
            { AvailableKeyCommands.QueueLast, _albumVm.EnqueueLastCommand },
            { AvailableKeyCommands.ChangePicture, _vm.ChangeSelectedPictureCommand },
            { AvailableKeyCommands.DownloadPicture, _vm.DownloadSelectedPictureCommand },
            { AvailableKeyCommands.ExploreInWindowsExplorer, _vm.ExploreFolderCommand }
        });

        KeyMapper.MapCommandToKeys(ArtistsListBox, new Dictionary<AvailableKeyCommands, RelayCommand>
        {
            { AvailableKeyCommands.ChangePicture, _vm.ChangeSelectedPictureCommand },
            { AvailableKeyCommands.DownloadPicture, _vm.DownloadSelectedPictureCommand }
        });
    }

    /// <summary>
    /// The selected name is captured before the reload. If nothing was selected, the result area is
    /// hidden on the UI thread; if something was selected, the result area is left as it is.
    /// </summary>
    public async Task RefreshAsync()
    {
        var selectedGenre = string.Empty;
        if (_vm.SelectedItem is not null) selectedGenre = _vm.SelectedItem.Name;
        await _vm.RefreshAsync();

        // If no genre was selected → clear search area
        if (string.IsNullOrEmpty(selectedGenre))
            GeneralAppHelpers.InvokeOnUiThread(() =>
            {
                SearchGrid.Visibility = Visibility.Hidden;
            });
    }

    public string SelectFile(string defaultPath)
    {
        return SelectPictureFileHelper.SelectFile(defaultPath);
    }

    /// <summary>
    /// Before the first Loaded this does nothing, so the initial load stays with
    /// GenrePage_OnLoaded. Once loaded, it clears the selection and reloads the genre list.
    /// </summary>
    public async Task GlobalRefreshAsync()
    {
        if (_isLoaded)
        {
            _vm.SelectedItem = null;
            await _vm.RefreshAsync();
            _isLoaded = true;
        }
    }

    /// <summary>
    /// Shows the result grid and tabs together. When the grid is already visible, the tabs are not
    /// touched.
    /// </summary>
    private void EnsureResultsPage()
    {
        if (SearchGrid.Visibility != Visibility.Visible)
        {
            SearchGrid.Visibility = Visibility.Visible;
            SearchTabs.Visibility = Visibility.Visible;
        }
    }

    /// <summary>
    /// Re-attaches the timer and drag handlers that Unloaded removed; removing before adding keeps
    /// one subscription each. The genre list loads only on the first Loaded. An existing selection
    /// is re-read from the list and its results rebuilt, the page is marked as the active view, and
    /// any pending LoadGenre is applied last.
    /// </summary>
    private async void GenrePage_OnLoaded(object sender, RoutedEventArgs e)
    {
        _timer.Tick -= OnTimerTick;
        _timer.Tick += OnTimerTick;

        DragDropManager.RemoveDragInitializeHandler(AlbumsListBox, OnDragInit);
        DragDropManager.RemoveGiveFeedbackHandler(AlbumsListBox, OnGiveFeedback);
        DragDropManager.AddDragInitializeHandler(AlbumsListBox, OnDragInit);
        DragDropManager.AddGiveFeedbackHandler(AlbumsListBox, OnGiveFeedback);

        await _tracksPage.AdjustFilterForTrackViewsAsync(false);
        var sw = new Stopwatch();
        sw.Start();

        if (!_isLoaded)
        {
            _isLoaded = true;
            await _vm.RefreshAsync();
            sw.Restart();
        }

        if (_vm.SelectedItem != null)
        {
            // Takes the list box's current item so that the view model and the list agree before
            // the results are rebuilt.
            _vm.SelectedItem = (GenreStyleUiItem)GenreListbox.SelectedItem;

            await UpdateResults();
            sw.Restart();
        }

        GlobalViewStates.ActiveViewType = ViewTypes.Genres;
        GeneralAppHelpers.GetMainWindow.EnableNavigationButtons(true);
        sw.Restart();

        GenreListbox.Focus();

        if (!string.IsNullOrEmpty(LoadGenre))
        {
            var selectedItem = _vm.GenreStyleUiItems.FirstOrDefault(x =>
                x.ItemType == GenreStyleItemType.Genre &&
                x.Name.Equals(LoadGenre, StringComparison.InvariantCultureIgnoreCase));

            // No matching genre sets the selection to null.
            _vm.SelectedItem = selectedItem;
            GenreListbox.SelectedItem = selectedItem;
            if (selectedItem != null) GenreListbox.ScrollIntoView(selectedItem);
            LoadGenre = string.Empty;
        }
    }

    /// <summary>
    /// Stores the active tab as an int in SubPage on the top navigation entry and writes the entry
    /// back with Poke; an empty stack is left alone.
    /// </summary>
    private void UpdateHistoryWithActiveTab()
    {
        var a = NavigationStack.Peek;
        if (a == null) return;
        a.SubPage = (int)_vm.ActiveView;
        NavigationStack.Poke(a);
    }

    /// <summary>
    /// Each Show* method sets exactly one tab button selected and one panel visible, keeps
    /// InsightsView hidden, records the tab in ActiveView and the navigation stack, and clears the
    /// status bar.
    /// </summary>
    private void ShowArtists()
    {
        ArtistsButton.IsSelected = true;
        AlbumsButton.IsSelected = false;
        TracksButton.IsSelected = false;
        ConnectionsButton.IsSelected = false;
        InsightButton.IsSelected = false;

        ArtistRoot.Visibility = Visibility.Visible;
        AlbumsRoot.Visibility = Visibility.Hidden;
        MainContentPresenter.Visibility = Visibility.Hidden;
        InsightsView.Visibility = Visibility.Hidden;
        InsightRoot.Visibility = Visibility.Hidden;
        ConnectionsRoot.Visibility = Visibility.Hidden;
        _vm.ActiveView = GenreView.Artists;
        UpdateHistoryWithActiveTab();

        GeneralAppHelpers.GetMainWindow.UpdateStatusBar(string.Empty);
    }

    private void ShowAlbums()
    {
        ArtistsButton.IsSelected = false;
        AlbumsButton.IsSelected = true;
        TracksButton.IsSelected = false;
        ConnectionsButton.IsSelected = false;
        InsightButton.IsSelected = false;

        ArtistRoot.Visibility = Visibility.Hidden;
        AlbumsRoot.Visibility = Visibility.Visible;
        MainContentPresenter.Visibility = Visibility.Hidden;
        InsightsView.Visibility = Visibility.Hidden;
        InsightRoot.Visibility = Visibility.Hidden;
        ConnectionsRoot.Visibility = Visibility.Hidden;
        _vm.ActiveView = GenreView.Albums;
        UpdateHistoryWithActiveTab();

        GeneralAppHelpers.GetMainWindow.UpdateStatusBar(string.Empty);
    }

    private void ShowTracks()
    {
        ArtistsButton.IsSelected = false;
        AlbumsButton.IsSelected = false;
        TracksButton.IsSelected = true;
        ConnectionsButton.IsSelected = false;
        InsightButton.IsSelected = false;

        ArtistRoot.Visibility = Visibility.Hidden;
        AlbumsRoot.Visibility = Visibility.Hidden;
        MainContentPresenter.Visibility = Visibility.Visible;
        InsightsView.Visibility = Visibility.Hidden;
        InsightRoot.Visibility = Visibility.Hidden;
        ConnectionsRoot.Visibility = Visibility.Hidden;
        _vm.ActiveView = GenreView.Tracks;
        UpdateHistoryWithActiveTab();

        GeneralAppHelpers.GetMainWindow.UpdateStatusBar(string.Empty);
    }

    /// <summary>
    /// Only genre items have an insight. With a style or no selection the method returns before
    /// touching any button, so the previous tab stays shown. Otherwise the tab switches first, and
    /// the insight then loads into `_vm`, which becomes the insight control's DataContext.
    /// </summary>
    private async Task ShowGenreInsightAsync()
    {
        var genre = _vm.SelectedItem;
        if (genre is null || genre.ItemType != GenreStyleItemType.Genre) return;

        ArtistsButton.IsSelected = false;
        AlbumsButton.IsSelected = false;
        TracksButton.IsSelected = false;
        ConnectionsButton.IsSelected = false;
        InsightButton.IsSelected = true;

        ArtistRoot.Visibility = Visibility.Hidden;
        AlbumsRoot.Visibility = Visibility.Hidden;
        MainContentPresenter.Visibility = Visibility.Hidden;
        InsightsView.Visibility = Visibility.Hidden;
        InsightRoot.Visibility = Visibility.Visible;
        ConnectionsRoot.Visibility = Visibility.Hidden;
        _vm.ActiveView = GenreView.Insight;
        UpdateHistoryWithActiveTab();

        GeneralAppHelpers.GetMainWindow.UpdateStatusBar(string.Empty);

        GenreInsightControl.DataContext = _vm;

        await _vm.LoadGenreInsightAsync(genre.Id, genre.Name);
    }

    /// <summary>
    /// Also limited to genre items. The tab switches before the load, so if loading throws, the
    /// warning is logged and the panel stays visible with whatever data it held before. The click
    /// handlers are assigned with =, so repeated calls replace them rather than stacking them.
    /// </summary>
    private async Task ShowConnectionsAsync()
    {
        var selected = _vm.SelectedItem;
        if (selected is null || selected.ItemType != GenreStyleItemType.Genre) return;

        ArtistsButton.IsSelected = false;
        AlbumsButton.IsSelected = false;
        TracksButton.IsSelected = false;
        ConnectionsButton.IsSelected = true;
        InsightButton.IsSelected = false;

        ArtistRoot.Visibility = Visibility.Hidden;
        AlbumsRoot.Visibility = Visibility.Hidden;
        MainContentPresenter.Visibility = Visibility.Hidden;
        InsightsView.Visibility = Visibility.Hidden;
        InsightRoot.Visibility = Visibility.Hidden;
        ConnectionsRoot.Visibility = Visibility.Visible;
        _vm.ActiveView = GenreView.Connections;
        UpdateHistoryWithActiveTab();

        GeneralAppHelpers.GetMainWindow.UpdateStatusBar(string.Empty);

        GenreConnectionsGraph graph;

        try
        {
            await _vm.LoadGenreConnectionsAsync(selected.Id, selected.Name);
            graph = _vm.ConnectionsGraph;
        }
        catch (Exception ex)
        {
            Log.Warning(
                $"ShowConnectionsAsync: failed to load connections for genre '{selected.Name}' ({selected.Id}).\nMessage:{ex.Message}\nSt:{ex.StackTrace}");
            return;
        }

        // The diagram receives the whole graph, while the side panel receives only the centre
        // genre name and the groups.
        ConnectionsDiagram.SetData(graph);
        ConnectionsSidePanel.SetData(graph.CenterGenreName, graph.Groups);

        ConnectionsDiagram.OnNodeClicked = item =>
        {
            var main = GeneralAppHelpers.GetMainWindow;
            // Artist, label and year nodes open the matching page in the main window; any other
            // connection type does nothing.
            switch (item.ConnectionType)
            {
                case GenreConnectionType.Artist:
                    main.ShowArtistDetails(item.ArtistId);
                    break;
                case GenreConnectionType.Label:
                    main.ShowLabelDetails(item.LabelId);
                    break;
                case GenreConnectionType.Year:
                    main.ShowYearsView(item.Year);
                    break;
            }
        };
        ConnectionsSidePanel.OnItemClicked = item =>
        {
            var main = GeneralAppHelpers.GetMainWindow;
            switch (item.ConnectionType)
            {
                case GenreConnectionType.Artist:
                    main.ShowArtistDetails(item.ArtistId);
                    break;
                case GenreConnectionType.Label:
                    main.ShowLabelDetails(item.LabelId);
                    break;
                case GenreConnectionType.Year:
                    main.ShowYearsView(item.Year);
                    break;
            }
        };
    }

    /// <summary>
    /// Unchecks the radio button at once so that it acts as a plain button, then opens the main
    /// window's genre insights view.
    /// </summary>
    private void InsightsButton_OnChecked(object sender, RoutedEventArgs e)
    {
        if (sender is RadRadioButton btn) btn.IsChecked = false;
        GeneralAppHelpers.GetMainWindow.ShowGenreInsightsView();
    }

    /// <summary>
    /// Rebuilds every result panel for the selected genre or style. The active tab is captured
    /// before loading, so the tab choice below is based on what the user was looking at. With no
    /// selection, the result area is hidden.
    /// </summary>
    private async Task UpdateResults()
    {
        var currentView = _vm.ActiveView;
        if (_vm.SelectedItem == null)
        {
            SearchGrid.Visibility = Visibility.Hidden;
            SearchTabs.Visibility = Visibility.Hidden;
            return;
        }

        _vm.IsBusy = true;

        await _vm.SelectItem();

        // SelectItem can leave the selection null; the method then returns before loading artists
        // or albums.
        if (_vm.SelectedItem == null) return;

        // Styles and genres use separate loaders, and both receive the global genre filter and
        // volume filter.
        if (_vm.SelectedItem.ItemType == GenreStyleItemType.Style)
        {
            await _artistVm.GetArtistsFromGenreStyle(_vm.SelectedItem.Id,
                HeliumGlobal.Instance.ActiveGenreFilter,
                HeliumGlobal.Instance.GenreVolumeFilter);
            await _albumVm.GetAlbumsForGenreStyle(_vm.SelectedItem.Id,
                HeliumGlobal.Instance.ActiveGenreFilter, HeliumGlobal.Instance.GenreVolumeFilter);
        }
        else
        {
            await _artistVm.GetArtistsFromGenre(_vm.SelectedItem.Id,
                HeliumGlobal.Instance.ActiveGenreFilter,
                HeliumGlobal.Instance.GenreVolumeFilter);
            await _albumVm.GetAlbumsForGenre(_vm.SelectedItem.Id,
                HeliumGlobal.Instance.ActiveGenreFilter, HeliumGlobal.Instance.GenreVolumeFilter);
        }

        // A null collection counts as empty.
        var hasArtists = _artistVm.Artists?.Count > 0;
        var hasAlbums = _albumVm.Albums?.Count > 0;
        var hasTracks = _vm.Tracks?.Count > 0;

        // When all three categories are empty, the result area is hidden and the lists are not
        // rebound, so they keep their previous items.
        if (!hasArtists && !hasAlbums && !hasTracks)
        {
            SearchGrid.Visibility = Visibility.Hidden;
            SearchTabs.Visibility = Visibility.Hidden;
            _vm.IsBusy = false;
            return;
        }

        ArtistsListBox.SetItemSource(_artistVm.Artists);
        AlbumsListBox.SetItemSource(_albumVm.Albums);
        _tracksPage.UpdateItemSource(_vm.Tracks);

        // The current tab is kept when it still has data, and Connections or Insight are always
        // kept. For example, on the Albums tab, a genre with albums stays on Albums; a genre with
        // no albums but some artists switches to Artists. When no tab is kept, the fallback order
        // is artists, then albums, then tracks.
        var stayOnView = (currentView == GenreView.Artists && _artistVm.Artists?.Count > 0) ||
                         (currentView == GenreView.Albums && _albumVm.Albums?.Count > 0) ||
                         (currentView == GenreView.Tracks && _vm.Tracks?.Count > 0) ||
                         currentView == GenreView.Connections || currentView == GenreView.Insight;

        if (!stayOnView)
        {
            if (hasArtists)
                ShowArtists();
            else if (hasAlbums)
                ShowAlbums();
            else
                ShowTracks();
        }
        else if (currentView == GenreView.Connections)
        {
            // Reloads the connections for the new selection without awaiting; if the new item is a
            // style, the call returns without changes.
            _ = ShowConnectionsAsync();
        }
        else if (currentView == GenreView.Insight)
        {
            _ = ShowGenreInsightAsync();
        }

        // Tabs for empty categories are hidden. Insight and Connections are always shown, even for
        // a style, where clicking them returns early.
        ArtistsButton.Visibility = hasArtists ? Visibility.Visible : Visibility.Hidden;
        AlbumsButton.Visibility = hasAlbums ? Visibility.Visible : Visibility.Hidden;
        TracksButton.Visibility = hasTracks ? Visibility.Visible : Visibility.Hidden;
        InsightButton.Visibility = Visibility.Visible;
        ConnectionsButton.Visibility = Visibility.Visible;

        EnsureResultsPage();

        _vm.IsBusy = false;
    }

    /// <summary>
    /// Copies the list selection into the view model before rebuilding, because UpdateResults reads
    /// only `_vm.SelectedItem`.
    /// </summary>
    private async void GenreListbox_OnSelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
    {
        _vm.SelectedItem = (GenreStyleUiItem)GenreListbox.SelectedItem;
        await UpdateResults();
    }

    public string SelectedFile
    {
        get
        {
            // A single selected file exists only on the Tracks tab; every other tab returns an
            // empty string.
            if (_vm.ActiveView != GenreView.Tracks) return string.Empty;
            return _tracksPage.SelectedFile;
        }
    }

    public async Task<IMFileList> SelectedFilesAsync()
    {
        // Albums and Tracks delegate to their panels; Artists, Connections and Insight give an
        // empty list.
        return _vm.ActiveView switch
        {
            GenreView.Albums => await _albumVm.SelectedFilesAsync(),
            GenreView.Tracks => await _tracksPage.SelectedFilesAsync(),
            _ => new IMFileList()
        };
    }

    public async Task<int> SelectedFilesCountAsync()
    {
        // Same tab rules as SelectedFilesAsync; for albums this builds the whole file list only to
        // count it.
        return _vm.ActiveView switch
        {
            GenreView.Albums => (await _albumVm.SelectedFilesAsync()).Files.Count,
            GenreView.Tracks => await _tracksPage.SelectedFilesCountAsync(),
            _ => 0
        };
    }

    public void SyncSongPositionBar()
    {
        if (_vm.ActiveView == GenreView.Tracks) _tracksPage.TracksControl.RefreshGridViewItems();
    }

    public async Task<bool> ViewHasFilesAsync()
    {
        // On the Albums tab this is true when the album selection yields any files; on Tracks it
        // is true when the grid has any items.
        return _vm.ActiveView switch
        {
            GenreView.Albums => (await _albumVm.SelectedFilesAsync()).Files.Count > 0,
            GenreView.Tracks => _tracksPage.TracksControl.HasItems,
            _ => false
        };
    }

    public async Task SelectAllFilesIfNoneSelectedAsync()
    {
        if (_vm.ActiveView == GenreView.Tracks) await _tracksPage.SelectAllFilesIfNoneSelectedAsync();
    }

    public void ToggleMultiselect()
    {
        _albumVm.ToggleMultiselectCommand.Execute(null);
    }

    /// <summary>
    /// Saves the sidebar width truncated to an int, for example 231.6 becomes 231; the constructor
    /// reads it back on the next creation.
    /// </summary>
    private void LSB_OnSizeChanged(object sender, SizeChangedEventArgs e)
    {
        HeliumGlobal.Instance.GenresLeftSidebarWidth = (int)LSB.Width.Value;
    }

    public IEnumerable<INeonTrack> SelectedNeonTracks
    {
        get
        {
            // Tabs other than Albums and Tracks return null, not an empty sequence.
            return _vm.ActiveView switch
            {
                GenreView.Albums => _albumVm.SelectedNeonTracks,
                GenreView.Tracks => _tracksPage.SelectedNeonTracks,
                _ => null
            };
        }
    }

    /// <summary>
    /// These return the whole Albums and Artists collections, whatever their IsSelected state.
    /// </summary>
    public IEnumerable<INeonAlbum> SelectedNeonAlbums => _albumVm.Albums;
    public IEnumerable<INeonArtist> SelectedNeonArtists => _artistVm.Artists;
    public INeonAlbum SelectedAlbum => _albumVm.SelectedAlbum;

    public RelayCommand ActiveSetReleaseTypeCommand
    {
        get
        {
            // The release-type command is offered only on the Albums tab; elsewhere it is null.
            return _vm.ActiveView == GenreView.Albums ? _albumVm.SetReleaseTypeCommand : null;
        }
    }

    public IMFileList AllFilesInView
    {
        get
        {
            return _vm.ActiveView switch
            {
                GenreView.Albums => _albumVm.AllFilesInView,
                GenreView.Tracks => _tracksPage.AllFilesInView,
                _ => new IMFileList()
            };
        }
    }

    public void InvokeSelectColumns()
    {
        _tracksPage.InvokeSelectColumns();
    }

    public RelayCommand ActiveExecScriptCommand
    {
        get
        {
            return _vm.ActiveView switch
            {
                GenreView.Albums => _albumVm.ExecScriptCommand,
                GenreView.Tracks => _tracksPage.ActiveExecScriptCommand,
                _ => null
            };
        }
    }

    public async Task<IEnumerable<HeliumAlbum>> SelectedAlbumsAsync()
    {
        // In multi-select mode, only the albums flagged IsSelected are returned, or all of them
        // when none are flagged. For example, 10 albums with 2 flagged give those 2, and with 0
        // flagged give all 10. Without multi-select, all albums are returned.
        if (HeliumGlobal.Instance.MultiSelectAlbums)
            return _albumVm.Albums.Count(x => x.IsSelected) <= 0
                ? _albumVm.Albums
                : _albumVm.Albums.Where(x => x.IsSelected);

        return await Task.FromResult(_albumVm.Albums);
    }

    public async Task<IEnumerable<HeliumArtist>> SelectedArtistsAsync()
    {
        return await Task.FromResult(_artistVm.Artists);
    }

    /// <summary>
    /// Stopping first makes the timer fire once per pause in typing. The filter is applied only
    /// when the text differs from the stored one, so a pause on an unchanged text causes no reload.
    /// </summary>
    private async void OnTimerTick(object sender, EventArgs e)
    {
        _timer.Stop();
        if (FilterTextBox.Text != _vm.FilterString)
        {
            _vm.FilterString = FilterTextBox.Text;
            await _vm.RefreshWithFilterAsync();
        }
    }

    /// <summary>
    /// Three or more characters restart the debounce. Shorter text clears an active filter
    /// immediately, for example deleting "rock" down to "ro". With no active filter, short text
    /// does nothing.
    /// </summary>
    private async void FilterTextBox_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
    {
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

    /// <summary>
    /// The map is rebuilt on every call, and an unknown key returns null. Artist commands carry an
    /// Art_ prefix so they stay apart from album commands of the same name, such as
    /// ViewOriginalCommand.
    /// </summary>
    public RelayCommand CommandByKey(string key)
    {
        var map = new Dictionary<string, RelayCommand>
        {
            // Artists
            { "Art_EditArtistCommand", _artistVm.EditArtistCommand },
            { "Art_RenameArtistCommand", _artistVm.RenameArtistCommand },
            { "Art_ChangeArtistPictureCommand", _artistVm.ChangeArtistPictureCommand },
            { "Art_DownloadArtistPictureCommand", _artistVm.DownloadArtistPictureCommand },
            { "Art_ClearArtistPictureCommand", _artistVm.ClearArtistPictureCommand },
            { "Art_ViewOriginalCommand", _artistVm.ViewOriginalCommand },

            // Albums
            { "EnqueueNextCommand", _albumVm.EnqueueNextCommand },
            { "EnqueueLastCommand", _albumVm.EnqueueLastCommand },
            { "AddToPlaylistCommand", _albumVm.AddToPlaylistCommand },
            { "TagEditorCommand", _albumVm.TagEditorCommand },
            { "RenameAlbumCommand", _albumVm.RenameAlbumCommand },
            { "ChangePictureCommand", _albumVm.ChangePictureCommand },
            { "DownloadAlbumPictureCommand", _albumVm.DownloadAlbumPictureCommand },
            { "ClearPictureCommand", _albumVm.ClearPictureCommand },
            { "ViewOriginalCommand", _albumVm.ViewOriginalCommand },
            { "SaveAlbumPictureToTagsCommand", _albumVm.SaveAlbumPictureToTagsCommand },
            { "ExploreFolderCommand", _albumVm.ExploreFolderCommand },
            { "BrowseFolderInMeCommand", _albumVm.BrowseFolderInMeCommand },
            { "DeleteCommand", _albumVm.DeleteCommand },
            { "EditReviewCommand", _albumVm.EditReviewCommand },

            { "AssignToVolume", _albumVm.AssignAlbumToVolumeCommand },
            { "ResetVolume", _albumVm.ResetAlbumVolumeCommand }
        };
        return !map.TryGetValue(key, out var value) ? null : value;
    }

    public string StatusbarText
    {
        get
        {
            // Selection is checked in tab order: artists, then albums, then tracks. Connections
            // and Insight have no status text.
            if (ArtistsButton.IsSelected) return GeneralAppHelpers.GenericArtistStatus(_artistVm.Artists.Count);

            if (AlbumsButton.IsSelected) return GeneralAppHelpers.GenericAlbumStatus(_albumVm.Albums.Count);

            return TracksButton.IsSelected ? _tracksPage.GenericStatusbarText : string.Empty;
        }
    }

    public void ToggleQuickTagEditor(bool change = true)
    {
        _tracksPage.ToggleQuickTagEditor(change);
    }

    public void SetFocusToListView()
    {
        Log.Info("GenreViewUserControl: SetFocusToListView");
        if (ArtistsButton.IsSelected)
        {
            // The list is made a focus scope before it takes keyboard focus. On the Connections
            // and Insight tabs nothing is focused.
            FocusManager.SetIsFocusScope(ArtistsListBox, true);
            ArtistsListBox.Focus();
        }
        else if (AlbumsButton.IsSelected)
        {
            FocusManager.SetIsFocusScope(AlbumsListBox, true);
            AlbumsListBox.Focus();
        }
        else if (TracksButton.IsSelected)
        {
            _tracksPage.SetFocusToListView();
        }
    }

    public void UnloadContent()
    {
        _tracksPage.UnloadContent();
        ArtistsListBox.UnloadContent();
        AlbumsListBox.UnloadContent();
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
        // Maps the clicked item's integer Tag to an album command; entries 6 and 24 are null. With
        // no selected album, the id passed is 0.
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
            { 24, null }
        };
        var id = _vm.SelectedAlbum?.AlbumId ?? 0;
        await GeneralAppHelpers.HandleAlbumMenu(((RadMenuItem)sender).Tag, id, cmds);
    }

    private void ArtistRadMenuItem_OnClick(object sender, RadRoutedEventArgs e)
    {
        // Artist menu items act on the artist selected in the list and do nothing without one. Tag
        // values 0 to 5 pick the command; any other value is ignored.
        var a = ArtistsListBox.SelectedArtist();
        if (a == null) return;
        var id = a.ArtistId;

        switch ((int)((RadMenuItem)sender).Tag)
        {
            case 0:
                _artistVm.ChangeArtistPictureCommand?.Execute(id);
                break;
            case 1:
                _artistVm.ViewOriginalCommand?.Execute(id);
                break;
            case 2:
                _artistVm.EditArtistCommand?.Execute(id);
                break;
            case 3:
                _artistVm.DownloadArtistPictureCommand?.Execute(id);
                break;
            case 4:
                _artistVm.ClearArtistPictureCommand?.Execute(id);
                break;
            case 5:
                _artistVm.RenameArtistCommand?.Execute(id);
                break;
        }
    }

    public void UndoChanges()
    {
    }

    private void OnGenreSelected(GenreSelectedEvent data)
    {
        // Empty names are ignored. The lookup and the list update run through InvokeOnUiThread
        // because they touch the list box. Only genre items can match, and a name with no match
        // clears the selection to null.
        if (string.IsNullOrEmpty(data.Genre)) return;

        GeneralAppHelpers.InvokeOnUiThread(() =>
        {
            var selectedItem = _vm.GenreStyleUiItems.FirstOrDefault(x =>
                x.ItemType == GenreStyleItemType.Genre &&
                x.Name.Equals(data.Genre, StringComparison.InvariantCultureIgnoreCase));

            _vm.SelectedItem = selectedItem;
            GenreListbox.SelectedItem = selectedItem;
            if (selectedItem != null) GenreListbox.ScrollIntoView(selectedItem);
        });
    }

    private void OnBpmUpdated(BpmUpdatedEvent data)
    {
        _tracksPage.UpdateBpmForTrack(data.DetailId);
    }

    private void OnAdvancedFilterToggled(AdvancedFilterToggledEvent data)
    {
        HideShowFilter();
    }

    private async Task OnRefreshGenreView(RefreshGenreViewEvent data)
    {
        await _vm.RefreshAsync();
    }

    /// <summary>
    /// The genre and style caches are rebuilt first and the insight cache is invalidated before the
    /// list reloads, so the list and any later insight read the updated data.
    /// </summary>
    private async Task OnDatabaseUpdated(DatabaseUpdatedEvent data)
    {
        await GeneralBusiness.GeneralBusinessFactory(ConnectionProps, Log, FromGenerator)
            .UpdateGenreCacheAsync(GenreCache, GenreStyleCache);
        _vm.InvalidateGenreInsightCache();
        await _vm.RefreshAsync();
    }

    private void OnDropOperationCompleted(DropOperationCompletedEvent data)
    {
        // Rebind locally
        if (GlobalViewStates.ActiveViewType == ViewTypes.Genres) _tracksPage.Rebind(true);
    }

    /// <summary>
    /// Shortcuts are remapped and the list is reloaded before the filter bars are re-laid out, so
    /// changed options for keys, filters and tracks all take effect.
    /// </summary>
    private async Task OnOptionsUpdated(OptionsUpdatedEvent data)
    {
        _tracksPage.UpdateOptions();
        BindShortCuts();
        await RefreshAsync();
        HideShowFilter();
    }

    private void OnColVolUpdated(ColVolUpdatedEvent data)
    {
        FilterControl.RefreshCollections();
    }

    private void OnRedrawAlbumView(RedrawAlbumViewEvent data)
    {
        AlbumsListBox.RefreshItems();
    }

    private void OnAlbumCollectionChanged(AlbumCollectionChangedEvent data)
    {
        // Only the visible tab reacts: the Albums tab redraws its list, the Tracks tab forwards
        // the album id, and other tabs ignore the event.
        if (AlbumsButton.IsSelected)
        {
            var item = _albumVm.Albums.FirstOrDefault(x => x.AlbumId == data.AlbumId);
            if (item is not null)
            {
                item.AlbumId = item.AlbumId;
                AlbumsListBox.RefreshItems();
            }
        }
        else if (TracksButton.IsSelected)
        {
            _tracksPage.AlbumCollectionChanged(data.AlbumId);
        }
    }

    private void OnAlbumCollectionChangedUpdatedIdOnly(AlbumCollectionChangedUpdatedIdOnlyEvent data)
    {
        // Like OnAlbumCollectionChanged, but the album list is not redrawn.
        if (AlbumsButton.IsSelected)
        {
            var item = _albumVm.Albums.FirstOrDefault(x => x.AlbumId == data.AlbumId);
            if (item is not null) item.AlbumId = item.AlbumId;
        }
        else if (TracksButton.IsSelected)
        {
            _tracksPage.AlbumCollectionChangedUpdateIdOnly(data.AlbumId);
        }
    }

    private async Task OnFilesAdded(FilesAddedEvent data)
    {
        // Logs each stage (cache rebuild, then list reload) as a warning so the progress of the
        // refresh can be followed.
        Log.Warning("OnFilesAdded (GenreView(0))");
        await GeneralBusiness.GeneralBusinessFactory(ConnectionProps, Log, FromGenerator)
            .UpdateGenreCacheAsync(GenreCache, GenreStyleCache);
        Log.Warning("OnFilesAdded (GenreView(1))");
        await _vm.RefreshAsync();
        Log.Warning("OnFilesAdded (GenreView(2))");
    }

    private void OnAlbumCollectionsChanged(AlbumCollectionsChangedEvent data)
    {
        // Only the visible Albums or Tracks tab reacts; other tabs ignore the event.
        if (AlbumsButton.IsSelected)
            AlbumsListBox.RefreshItems();
        else if (TracksButton.IsSelected)
            _tracksPage.AlbumsRoot.AlbumCollectionsChanged();
    }

    private async Task OnTracksRemoved(TracksRemovedEvent data)
    {
        // Rebuilds the genre caches before reloading the list, the same order as
        // OnDatabaseUpdated, but without invalidating the insight cache.
        await GeneralBusiness.GeneralBusinessFactory(ConnectionProps, Log, FromGenerator)
            .UpdateGenreCacheAsync(GenreCache, GenreStyleCache);
        await _vm.RefreshAsync();
    }

    private void OnQuickTagEditorChanged(QuickTagEditorChangedEvent data)
    {
        // Not our view -> hide the quick editor
        if (GlobalViewStates.ActiveViewType != ViewTypes.Genres)
            ToggleQuickTagEditor(false);
    }

    private void OnQuickTagEditorResized(QuickTagEditorResizedEvent data)
    {
        // The track page's quick-editor column takes the shared width only while another view is
        // the active one.
        if (GlobalViewStates.ActiveViewType != ViewTypes.Genres)
            _tracksPage.QtColumnDef.Width = new GridLength(HeliumGlobal.Instance.MyComputerQtWidth);
    }

    private void OnQuickTagEditorTemplateChanged(QuickTagEditorTemplateChangedEvent data)
    {
        // The quick tag editor is repopulated whichever view is active.
        _tracksPage.QuickTagUserControl.Populate();
    }

    /// <summary>
    /// Matches on the sort-order name or the display name, depending on UseSortOrder. For example,
    /// "b" finds a sort name "Beatles, The" but not the display name "The Beatles".
    /// Scroll-into-view is enabled only for this jump and disabled again right afterwards.
    /// </summary>
    private void InternalScrollToArtist(string s)
    {
        var artist = HeliumGlobal.Instance.UseSortOrder
            ? _artistVm.Artists.FirstOrDefault(x =>
                x.ArtistSortOrder.StartsWith(s, StringComparison.InvariantCultureIgnoreCase))
            : _artistVm.Artists.FirstOrDefault(x =>
                x.ArtistName.StartsWith(s, StringComparison.InvariantCultureIgnoreCase));

        if (artist != null)
        {
            ArtistsListBox.ArtistsListBox.IsScrollIntoViewEnabled = true;
            ArtistsListBox.ArtistsListBox.ScrollIntoView(artist);
            ArtistsListBox.ArtistsListBox.IsScrollIntoViewEnabled = false;
        }
    }
}
