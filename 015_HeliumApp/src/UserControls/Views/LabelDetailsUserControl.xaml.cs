/*
 * Shows one record label's details in five tabs: discography, artists, all tracks, biography and
 * sublabels. The constructor takes its services from ServiceLocator, builds the album and artist
 * view models and the embedded tracks page, and wires their callbacks, shortcuts, context menus
 * and drag handlers. After SubscribeToEvents is called, a LabelSelectedEvent loads the label
 * through the label business layer into LabelDetailsVm. Its album, artist, track and sublabel
 * lists are then pushed into the per-tab view models and list controls. Later events redraw or
 * reload parts of that state. The many interface members answer the main window's questions about
 * selection, files, commands and status text, and those answers depend on which tab button is
 * selected.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Helium.Abstractions.Types;
using Helium.App.Dal.Interfaces;
using Helium.App.Features.ContextMenuDesigner;
using Helium.App.Helpers;
using Helium.App.Models;
using Helium.App.Models.Helpers;
using Helium.App.ViewModels;
using Telerik.Windows.Controls;
using Telerik.Windows.DragDrop;
using GiveFeedbackEventArgs = Telerik.Windows.DragDrop.GiveFeedbackEventArgs;
using TalrofenHelpers = Helium.App.Models.Helpers.TalrofenHelpers;
using Helium.App.Infrastructure;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Commands;
using Helium.App.Infrastructure.Events;
using Helium.App.Infrastructure.Interfaces;
using Helium.App.Models.Types;
using Helium.App.Classes;
using ViewTypes = Helium.App.Models.Types.ViewTypes;
using Helium.Models;
using Telerik.Windows;


namespace Helium.App.UserControls.Views;

public partial class LabelDetailsUserControl : HelpBaseUserControl, ISelectionPropagator, ISelectFile, IActiveView, IStatusbar, IActiveVm, IContentUnloader, IEventAwareControl
{
    /// <summary>
    /// Used only by SelectedArtistsAsync to turn collected artist ids into HeliumArtist objects.
    /// </summary>
    private readonly IHeliumArtistCache _artistCache;

    /// <summary>
    /// Scanned by SelectedArtistsAsync to find the tracks belonging to each album.
    /// </summary>
    private readonly IHeliumTracksCache _tracksCache;

    private readonly IEventAggregator _eventAggregator;

    /// <summary>
    /// Loads the label itself, first with GetSpecificLabel and then, in OnLabelSelected only, with
    /// GetLabelOnly as the fallback.
    /// </summary>
    private readonly Business.Interfaces.ILabelViewBusiness _labelViewBusiness;

    private readonly Business.Interfaces.IAlbumViewBusiness _albumViewBusiness;
    private readonly Business.Interfaces.ITrackViewBusiness _trackViewBusiness;

    /// <summary>
    /// Shared view model taken from application resources; it drives SublabelsGrid, and its
    /// SelectedLabel and Labels are kept in step with lbLabels.
    /// </summary>
    private readonly LabelViewVm _labelViewVm;

    /// <summary>
    /// Created in SetupAlbumsView rather than at declaration, so it must be set up before
    /// BindShortCuts, CommandByKey or MenuClickHandler read its commands.
    /// </summary>
    private AlbumViewModel _albumVm;
    private ArtistViewVm _artistVm;
    /// <summary>
    /// One tracks page lives as long as this control; it backs the All Tracks tab and answers most
    /// questions while AllTracksButton is selected.
    /// </summary>
    private readonly TracksPageUserControl _tracksPage = new("ArtistDetailsPage");

    /// <summary>
    /// Holds the loaded label and its Albums, Artists, AllTracks and SubLabelss lists; _albumVm,
    /// _artistVm and _labelViewVm are handed these same collections after each load.
    /// </summary>
    private readonly LabelDetailsVm _vm;

    public LabelDetailsUserControl()
    {
        // Must come first, because every later step touches named XAML elements.
        InitializeComponent();
        _eventAggregator = ServiceLocator.Instance.EventAggregator;
        _albumViewBusiness = ServiceLocator.Instance.AlbumViewBusiness;
        _labelViewBusiness = ServiceLocator.Instance.LabelViewBusiness;
        _trackViewBusiness = ServiceLocator.Instance.TrackViewBusiness;
        _tracksCache = ServiceLocator.Instance.TracksCache;
        _artistCache = ServiceLocator.Instance.ArtistCache;

        ArtistsButton.Visibility = Visibility.Visible; // hack to make the layout work when move to another label... keyword=markerone

        // Created before SetupTabNavigation and before the DataContext assignment, because the
        // bindings and handlers read from it.
        _vm = new LabelDetailsVm(this);

        SetupTabNavigation();

        DataContext = _vm;

        // SetupAlbumsView must run before BindShortCuts further down, since the shortcut map reads
        // commands from _albumVm.
        SetupAlbumsView();
        SetupArtistsView();

        // sublabels 
        _labelViewVm = Application.Current.Resources["LabelViewVm"] as LabelViewVm;
        SublabelsGrid.DataContext = _labelViewVm;
        _labelViewVm?.BindInterfaces(null, this);

        ImageUserControl.EnableContextMenu();

        // Lets the view model ask the image control to reload a picture file without holding a
        // reference to the control.
        _vm.UpdateImageAction += (string filename) =>
        {
            ImageUserControl.Refresh(filename);
        };

        // The tracks page is configured for embedded use before it is placed into the presenter.
        _tracksPage.HideFilter(true);
        _tracksPage.ToggleBackingPanel(true);
        _tracksPage.NoViewChangeEvent = true;
        _tracksPage.BackingTrackListControlVisibility(true);
        TracksContentPresenter.Content = _tracksPage;

        BindShortCuts();

        // Both lists share the same drag handlers, so a drag from either one carries the tracks of
        // _vm.SelectedAlbum.
        DragDropManager.AddDragInitializeHandler(AlbumsListbox, OnDragInit);
        DragDropManager.AddGiveFeedbackHandler(AlbumsListbox, OnGiveFeedback);

        DragDropManager.AddDragInitializeHandler(lbLabels, OnDragInit);
        DragDropManager.AddGiveFeedbackHandler(lbLabels, OnGiveFeedback);

        ApplyTemplates();
    }

    private void SetupArtistsView()
    {
        _artistVm = new ArtistViewVm();
        // When the artist view model changes a picture, only the currently selected artist's item
        // is redrawn, using the new image path.
        _artistVm.UpdateItemSourceAction += (string newImagePath) =>
        {
            ArtistsListbox.RefreshItem(ArtistsListbox.SelectedArtist(), newImagePath);
        };

        // Lets the artist view model scroll the list by a typed prefix; see
        // InternalScrollToArtist.
        _artistVm.ScrollToArtistAction = InternalScrollToArtist;

        ArtistsRoot.DataContext = _artistVm;
        _artistVm?.BindInterfaces(null, this);

        // The list control reports selection, type-ahead lookups and menu building back through
        // these three callbacks.
        ArtistsListbox.ArtistSelectedAction += OnArtistSelectedAction;
        ArtistsListbox.GetArtistByExpression += OnGetArtistByExpression;
        ArtistsListbox.BuildArtistsMenuAction += OnBuildArtistsMenuAction;

        _artistVm.SetFocusToListBoxAction += () => { ArtistsListbox.SetFocusToListbox(); };
    }

    private void SetupAlbumsView()
    {
        _albumVm = new AlbumViewModel();
        // Redraws one album by id, looked up in the album view model's current list; the parent
        // redraw below ignores the id and redraws every item.
        _albumVm.RedrawItemAction += (id, newImagePath) =>
        {
            var album = _albumVm.Albums.FirstOrDefault(x => x.AlbumId == id);
            AlbumsListbox.RefreshItem(album, newImagePath);
        };
        _albumVm.RedrawParentAction += (id) =>
        {
            AlbumsListbox.RefreshItems();
        };
        _albumVm.SetFocusToListBoxAction += () => { AlbumsListbox.SetFocusToListbox(); };

        DiscographyGrid.DataContext = _albumVm;
        _albumVm.BindInterfaces(null, this);

        AlbumsListbox.AlbumSelectedAction += OnAlbumSelectedAction;
        AlbumsListbox.GetAlbumByExpression += OnGetAlbumByExpression;

        // Built last, because the menu needs _albumVm.ContextMenuHandlerCommand to exist.
        RebuildContextMenu();
    }

    private void RebuildContextMenu()
    {
        // The album menu is read from the album context-menu definition file and bound to the
        // album view model's handler command; it is also rebuilt when
        // AlbumViewContextMenuChangedEvent arrives.
        var menu = ContextMenuBuilder.Build(
            TalrofenHelpers.AlbumContextMenuFile,
            _albumVm.ContextMenuHandlerCommand,
            ContextMenuTypes.AlbumView,
            AlbumMenuOpeningAction,
            null,
            -1);

        RadContextMenu.SetContextMenu(AlbumsListbox.AlbumsListBox, menu);
    }

    private void AlbumMenuOpeningAction(RadContextMenu menu)
    {
        // Opening the menu copies the list's current selection into _vm.SelectedAlbum, so the menu
        // items and MenuClickHandler act on the album under the menu. When nothing is selected,
        // the menu items are left as built.
        _vm.SelectedAlbum = AlbumsListbox.SelectedItem();
        if (_vm.SelectedAlbum == null) return;

        ContextMenuBuilder.EnableAlbumItems(menu, _albumVm.ContextMenuHandlerCommand, _vm.SelectedAlbum.AlbumId);
        // Writes the album id into the menu so the chosen item can find its album.
        ContextMenuExtensions.StampAlbumId(menu, _vm.SelectedAlbum.AlbumId);
    }

    /// <summary>
    /// Each tab handler keeps one rule: exactly one of the five buttons is selected and only its
    /// panel is visible. Each handler also clears the status bar text. OnLabelSelected sets the
    /// same state for the Discography tab directly.
    /// </summary>
    private void SetupTabNavigation()
    {
        DiscographyButton.OnSelected += (_, _) =>
        {
            DiscographyButton.IsSelected = true;
            ArtistsButton.IsSelected = false;
            AllTracksButton.IsSelected = false;
            BiographyButton.IsSelected = false;
            SublabelsButton.IsSelected = false;

            DiscographyGrid.Visibility = Visibility.Visible;
            ArtistsRoot.Visibility = Visibility.Collapsed;
            AllTracksGrid.Visibility = Visibility.Collapsed;
            BiographyGrid.Visibility = Visibility.Collapsed;
            SublabelsGrid.Visibility = Visibility.Collapsed;
            GeneralAppHelpers.GetMainWindow.UpdateStatusBar("");
        };

        ArtistsButton.OnSelected += (_, _) =>
        {
            DiscographyButton.IsSelected = false;
            ArtistsButton.IsSelected = true;
            AllTracksButton.IsSelected = false;
            BiographyButton.IsSelected = false;
            SublabelsButton.IsSelected = false;

            DiscographyGrid.Visibility = Visibility.Collapsed;
            ArtistsRoot.Visibility = Visibility.Visible;
            AllTracksGrid.Visibility = Visibility.Collapsed;
            BiographyGrid.Visibility = Visibility.Collapsed;
            SublabelsGrid.Visibility = Visibility.Collapsed;

            GeneralAppHelpers.GetMainWindow.UpdateStatusBar("");
        };

        AllTracksButton.OnSelected += (_, _) =>
        {
            DiscographyButton.IsSelected = false;
            ArtistsButton.IsSelected = false;
            AllTracksButton.IsSelected = true;
            BiographyButton.IsSelected = false;
            SublabelsButton.IsSelected = false;

            DiscographyGrid.Visibility = Visibility.Collapsed;
            ArtistsRoot.Visibility = Visibility.Collapsed;
            AllTracksGrid.Visibility = Visibility.Visible;
            BiographyGrid.Visibility = Visibility.Collapsed;
            SublabelsGrid.Visibility = Visibility.Collapsed;

            GeneralAppHelpers.GetMainWindow.UpdateStatusBar("");
        };

        BiographyButton.OnSelected += (_, _) =>
        {
            DiscographyButton.IsSelected = false;
            ArtistsButton.IsSelected = false;
            AllTracksButton.IsSelected = false;
            BiographyButton.IsSelected = true;
            SublabelsButton.IsSelected = false;

            DiscographyGrid.Visibility = Visibility.Collapsed;
            ArtistsRoot.Visibility = Visibility.Collapsed;
            AllTracksGrid.Visibility = Visibility.Collapsed;
            BiographyGrid.Visibility = Visibility.Visible;
            SublabelsGrid.Visibility = Visibility.Collapsed;
            GeneralAppHelpers.GetMainWindow.UpdateStatusBar("");
        };

        SublabelsButton.OnSelected += (_, _) =>
        {
            DiscographyButton.IsSelected = false;
            ArtistsButton.IsSelected = false;
            AllTracksButton.IsSelected = false;
            BiographyButton.IsSelected = false;
            SublabelsButton.IsSelected = true;

            DiscographyGrid.Visibility = Visibility.Collapsed;
            ArtistsRoot.Visibility = Visibility.Collapsed;
            AllTracksGrid.Visibility = Visibility.Collapsed;
            BiographyGrid.Visibility = Visibility.Collapsed;
            SublabelsGrid.Visibility = Visibility.Visible;
            GeneralAppHelpers.GetMainWindow.UpdateStatusBar("");
        };
    }

    private void OnBuildArtistsMenuAction(HeliumArtist? artist, RadContextMenu menu)
    {
        // Builds the artist menu so that every item routes to ArtistRadMenuItem_OnClick.
        MenuBuilder.BuildArtistsMenu(menu, ArtistRadMenuItem_OnClick, true, true);
    }

    private void OnArtistSelectedAction(HeliumArtist artist)
    {
    }

    private HeliumArtist? OnGetArtistByExpression(string expression)
    {
        // Type-ahead lookup: returns the first artist in list order whose name starts with the
        // typed text, ignoring case under the current culture. For example, "be" matches
        // "Beatles".
        return _artistVm.Artists.FirstOrDefault(x => x.ArtistName!.StartsWith(expression, true, CultureInfo.CurrentCulture));
    }

    private HeliumAlbum? OnGetAlbumByExpression(string expression)
    {
        return _albumVm.Albums.FirstOrDefault(x => x.AlbumName!.StartsWith(expression, true, CultureInfo.CurrentCulture));
    }

    /// <summary>
    /// Keeps the page view model and the album view model pointing at the same album, so commands
    /// and drags use what the list shows as selected.
    /// </summary>
    private void OnAlbumSelectedAction(HeliumAlbum album)
    {
        _vm.SelectedAlbum = album;
        _albumVm.SelectedAlbum = album;
    }

    private void ApplyTemplates()
    {
        AlbumsListbox.ApplyTemplates();
        ArtistsListbox.ApplyTemplates();
    }

    public void SubscribeToEvents()
    {
        // Nothing is subscribed until this is called; the constructor does not call it. The label
        // and files-tagged handlers are registered as async handlers because they await business
        // calls.
        _eventAggregator.SubscribeAsync<LabelSelectedEvent>(OnLabelSelected);
        _eventAggregator.Subscribe<OptionsUpdatedEvent>(OnOptionsUpdated);
        _eventAggregator.Subscribe<RedrawAlbumViewEvent>(OnRedrawAlbumView);
        _eventAggregator.SubscribeAsync<FilesTaggedEvent>(OnFilesTagged);
        _eventAggregator.Subscribe<AlbumCollectionChangedEvent>(OnAlbumCollectionChanged);
        _eventAggregator.Subscribe<AlbumCollectionChangedUpdatedIdOnlyEvent>(OnAlbumCollectionChangedUpdatedIdOnly);
        _eventAggregator.Subscribe<AlbumCollectionsChangedEvent>(OnAlbumCollectionsChanged);
        _eventAggregator.Subscribe<QuickTagEditorChangedEvent>(OnQuickTagEditorChanged);
        _eventAggregator.Subscribe<QuickTagEditorResizedEvent>(OnQuickTagEditorResized);
        _eventAggregator.Subscribe<QuickTagEditorTemplateChangedEvent>(OnQuickTagEditorTemplateChanged);
        _eventAggregator.Subscribe<AlbumViewContextMenuChangedEvent>(OnAlbumViewContextMenuChanged);
        _eventAggregator.Subscribe<AlbumPictureChangedEvent>(OnAlbumPictureChanged);
    }

    private void OnAlbumViewContextMenuChanged(AlbumViewContextMenuChangedEvent @event)
    {
        RebuildContextMenu();
    }
    private void OnAlbumPictureChanged(AlbumPictureChangedEvent e)
    {
        // The album is read from the album business cache so that the redraw gets its current
        // image path; albums missing from the cache are skipped.
        var album = _albumViewBusiness.AlbumFromCache(e.AlbumId);
        if (album == null) return;

        _albumVm.RedrawItemAction?.Invoke(e.AlbumId, album.AlbumImage);
    }
    public void RebindHard()
    {
        _tracksPage.RebindHard();
    }

    private void OnDragInit(object? sender, DragInitializeEventArgs e)
    {
        // With no album selected, the event is marked handled and no drag data is supplied.
        if (_vm.SelectedAlbum == null)
        {
            e.Handled = true;
            return;
        }

        // The drag payload is the track ids of the selected album, labelled with its name and
        // artist.
        var ids = _albumViewBusiness.GetTracksForAlbum(_vm.SelectedAlbum.AlbumId);
        GeneralAppHelpers.OnDragInit(e, ids.ToList(), _vm.SelectedAlbum.AlbumNameWithArtist);
    }

    private static void OnGiveFeedback(object? sender, GiveFeedbackEventArgs e)
    {
        GeneralAppHelpers.OnGiveFeedback(e);
    }


    private void BindShortCuts()
    {
        // Clearing first makes this safe to call again from OnOptionsUpdated without piling up
        // duplicate bindings.
        InputBindings.Clear();
        var bindMap = new Dictionary<AvailableKeyCommands, RelayCommand>
        {
            {AvailableKeyCommands.TagEditor, _albumVm.TagEditorCommand},
            {AvailableKeyCommands.AdvancedTagEditor, _albumVm.AteCommand},
            {AvailableKeyCommands.DefaultTagEditor, _albumVm.DefaultTagEditorCommand},
            {AvailableKeyCommands.PlayNow, _albumVm.PlayCommand},
            {AvailableKeyCommands.QueueNext, _albumVm.EnqueueNextCommand},
            {AvailableKeyCommands.QueueLast, _albumVm.EnqueueLastCommand},
            {AvailableKeyCommands.ChangePicture, _albumVm.ChangeSelectedPictureCommand},
            {AvailableKeyCommands.DownloadPicture, _albumVm.DownloadSelectedAlbumPictureCommand},
        };

        // Each of the eight album commands is bound to whatever keys the key mapper assigns on
        // AlbumsListbox.
        KeyMapper.MapCommandToKeys(AlbumsListbox, bindMap);
    }

    /// <summary>
    /// Reloads the current label from the business layer. When the label no longer exists, the main
    /// window switches to the albums view on the UI thread. Only the albums and artists are pushed
    /// back into the lists; tracks, biography and sublabels keep their previous contents.
    /// </summary>
    public async void Rebind()
    {
        if (_vm.Label == null) return;

        var label = await _labelViewBusiness.GetSpecificLabel(_vm.Label.LabelId);

        if (label == null)
        {
            GeneralAppHelpers.InvokeOnUiThread(() => { GeneralAppHelpers.GetMainWindow.ShowAlbumsView(new NavFilterArguments(), true); });
        }
        else
        {
            _vm.Label = label;
            await _vm.RefreshAsync(_vm.Label);

            GeneralAppHelpers.InvokeOnUiThread(() =>
            {
                _albumVm.Albums = _vm.Albums;
                AlbumsListbox.SetItemSource(_vm.Albums);

                _artistVm.Artists = _vm.Artists;
                ArtistsListbox.SetItemSource(_vm.Artists);
            });
        }
    }

    private void OnMouseDoubleClick(object sender, RoutedEventArgs e)
    {
        // A double-click opens a sublabel only while the Sublabels tab is showing and a label is
        // selected.
        if (SublabelsButton.IsSelected && lbLabels.SelectedItem != null)
        {
            ShowSelectedLabel();
        }
    }

    public void PerformProgrammaticSelect(int id)
    {
        AlbumsListbox.SelectById(id);
    }

    public string SelectFile(string defaultPath)
    {
        return SelectPictureFileHelper.SelectFile(defaultPath);
    }

    private void LabelDetailsPage_OnLoaded(object sender, RoutedEventArgs e)
    {
        // Marks this view as active so that the quick tag editor handlers and other global checks
        // see LabelDetails.
        GlobalViewStates.ActiveViewType = ViewTypes.LabelDetails;

        // Added on load and removed on unload; removal with a new delegate instance still works
        // because delegates to the same method on the same target compare equal.
        lbLabels.AddHandler(MouseDoubleClickEvent, new RoutedEventHandler(OnMouseDoubleClick));

        // make sure the GRID that contains the image area appears in the correct order
        _eventAggregator.Publish<ViewChangedEvent>(new ViewChangedEvent());
    }

    private void Page_OnUnloaded(object sender, RoutedEventArgs e)
    {
        lbLabels.RemoveHandler(MouseDoubleClickEvent, new RoutedEventHandler(OnMouseDoubleClick));
    }

    public async Task<IMFileList> SelectedFilesAsync()
    {
        // On the All Tracks tab the tracks grid answers; on every other tab the page view model
        // supplies the files.
        if (AllTracksButton.IsSelected)
            return await _tracksPage.SelectedFilesAsync();

        return await _vm.SelectedFilesAsync();
    }

    public async Task<int> SelectedFilesCountAsync()
    {
        if (AllTracksButton.IsSelected)
            return await _tracksPage.SelectedFilesCountAsync();

        // Counts by building the full selected file list from the view model and taking its size.
        return (await _vm.SelectedFilesAsync()).FileList.Count;
    }

    public void SyncSongPositionBar()
    {
        _tracksPage.TracksControl.RefreshGridViewItems();
    }

    public async Task<bool> ViewHasFilesAsync()
    {
        await Task.CompletedTask;
        if (AllTracksButton.IsSelected)
            return _tracksPage.TracksControl.HasItems;

        // Outside All Tracks, only the Discography tab can report files, and it does so when an
        // album is ticked or one is selected.
        return DiscographyButton.IsSelected && (_albumVm.Albums.Any(x => x.IsSelected) || _albumVm.SelectedAlbum != null);
    }

    public async Task SelectAllFilesIfNoneSelectedAsync()
    {
        if (AllTracksButton.IsSelected)
            await _tracksPage.SelectAllFilesIfNoneSelectedAsync();
    }

    public void ToggleMultiselect()
    {
        _albumVm.ToggleMultiselectCommand.Execute(null);
    }

    public string SelectedFile
    {
        get
        {
            // A single selected file exists only on the All Tracks tab; the other tabs return an
            // empty string.
            if (!AllTracksButton.IsSelected) return string.Empty;
            return _tracksPage.SelectedFile;
        }
    }

    public IEnumerable<Abstractions.Interfaces.Models.INeonTrack> SelectedNeonTracks
    {
        get
        {
            if (!AllTracksButton.IsSelected) return _albumVm.SelectedNeonTracks;
            return _tracksPage.SelectedNeonTracks;
        }
    }

    /// <summary>
    /// Returns every album of the label, not only the selected ones.
    /// </summary>
    public IEnumerable<Abstractions.Interfaces.Models.INeonAlbum> SelectedNeonAlbums => _albumVm.Albums;

    /// <summary>
    /// Always a new empty list; this view reports no selected artists through this property.
    /// </summary>
    public IEnumerable<Abstractions.Interfaces.Models.INeonArtist> SelectedNeonArtists => new List<HeliumArtist>();

    public Abstractions.Interfaces.Models.INeonAlbum SelectedAlbum => _vm.SelectedAlbum;

    public RelayCommand ActiveExecScriptCommand => _albumVm.ExecScriptCommand;

    public RelayCommand ActiveSetReleaseTypeCommand => _albumVm.SetReleaseTypeCommand;

    public IMFileList AllFilesInView => _albumVm.AllFilesInView;

    public void InvokeSelectColumns()
    {
        // Column selection applies only to the tracks grid, so other tabs ignore the request.
        if (AllTracksButton.IsSelected)
            _tracksPage.InvokeSelectColumns();
    }

    public async Task<IEnumerable<HeliumAlbum?>> SelectedAlbumsAsync()
    {
        // In multiselect mode the ticked albums are returned, or all albums when none are ticked;
        // for example, 2 ticked of 5 gives those 2 and 0 ticked gives all 5. Without multiselect,
        // all albums are returned.
        if (HeliumGlobal.Instance.MultiSelectAlbums)
        {
            // A deferred query; it is evaluated when the caller enumerates it, against the
            // IsSelected flags at that time.
            var selected = _vm.Albums.Where(x => x.IsSelected);
            return _vm.Albums.Count(x => x.IsSelected) <= 0 ? _vm.Albums : selected;
        }

        return await Task.FromResult(_vm.Albums);
    }

    public async Task<IEnumerable<HeliumArtist>> SelectedArtistsAsync()
    {
        // Collects the distinct artists of the chosen albums. Each album scans the whole tracks
        // cache for tracks with its album id, and each artist of those tracks is looked up once.
        var albums = await SelectedAlbumsAsync();
        var artists = new List<HeliumArtist>();
        var uniqueIds = new HashSet<int>();

        foreach (var album in albums)
        {
            var trackForAlbum = _tracksCache.Data.Values
                .Where(x => x.AlbumId == album!.AlbumId).ToList();

            foreach (var track in trackForAlbum)
            {
                foreach (var artist in track.Artists!)
                {
                    // HashSet.Add returns false for an id already seen, so two tracks that both
                    // credit artist 7 yield one entry; artists are kept in first-seen order.
                    if (uniqueIds.Add(artist.ArtistId))
                    {
                        var hArtist = _artistCache.GetById(artist.ArtistId);
                        artists.Add(hArtist);
                    }
                }
            }
        }

        return artists;
    }


    private void LbLabels_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        // The selected sublabel is stored on both view models, so commands on the shared
        // LabelViewVm see the same label.
        _vm.SelectedLabel = (HeliumLabel?)lbLabels.SelectedItem;
        _labelViewVm.SelectedLabel = (HeliumLabel?)lbLabels.SelectedItem;
    }

    private void LbLabels_OnKeyDown(object sender, KeyEventArgs e)
    {
        // Any of Ctrl, Alt, Shift or the Windows key counts as a modifier, and any modifier stops
        // Enter from opening the label.
        var modifierPressed = (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control
                              || (Keyboard.Modifiers & ModifierKeys.Alt) == ModifierKeys.Alt
                              || (Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift
                              || (Keyboard.Modifiers & ModifierKeys.Windows) == ModifierKeys.Windows;

        if (e.Key == Key.Enter && !modifierPressed)
        {
            // Marking the key handled stops the list from processing Enter any further.
            e.Handled = true;
            ShowSelectedLabel();
        }
    }

    private void ShowSelectedLabel()
    {
        var item = (HeliumLabel?)lbLabels.SelectedItem;
        if (item == null) return;

        // The main window navigates to the selected sublabel's own details.
        GeneralAppHelpers.GetMainWindow.ShowLabelDetails(item.LabelId);
    }

    public string StatusbarText
    {
        get
        {
            // The Discography tab shows the album count, and the All Tracks tab shows track totals
            // and durations from the tracks grid. The other tabs return an empty string.
            if (DiscographyButton.IsSelected)
            {
                return GeneralAppHelpers.GenericAlbumStatus(_albumVm.Albums.Count);
            }

            if (AllTracksButton.IsSelected)
            {
                return GeneralAppHelpers.GenericTracklistStatus(_tracksPage.TracksControl.RadGridView, _vm.AllTracks.Count, _tracksPage.GetTotalDuration, _tracksPage.GetSelectedDuration);
            }

            return string.Empty;

        }
    }

    public ViewModelBase ViewModel => _vm;

    public RelayCommand? CommandByKey(string key)
    {
        // The table is rebuilt on each call, so it always reflects the album view model's current
        // command objects; an unknown key returns null.
        var hash = new Dictionary<string, RelayCommand>
        {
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
            { "ResetVolume", _albumVm.ResetAlbumVolumeCommand },
        };

        return hash.TryGetValue(key, out var command) ? command : null;
    }

    public void ToggleQuickTagEditor(bool change = true)
    {
        _tracksPage.ToggleQuickTagEditor(change);
    }

    public void SetFocusToListView()
    {
        ServiceLocator.Instance.Log.Info("LabelDetailsUserControl: SetFocusToListView");
        if (DiscographyButton.IsSelected)
        {
            // The target list is made a focus scope before it takes focus. Only the Discography,
            // Artists and All Tracks tabs move focus; the Biography and Sublabels tabs do nothing.
            FocusManager.SetIsFocusScope(AlbumsListbox, true);
            AlbumsListbox.Focus();
            return;
        }

        if (ArtistsButton.IsSelected)
        {
            FocusManager.SetIsFocusScope(ArtistsListbox, true);
            ArtistsListbox.Focus();
            return;
        }

        if (AllTracksButton.IsSelected)
        {
            _tracksPage.SetFocusToListView();
        }
    }

    public static void ChangePicture() { }
    public static void DownloadPicture() { }

    public void UnloadContent()
    {
        // Releases the content of all three lists, whichever tab is showing.
        ArtistsListbox.UnloadContent();
        AlbumsListbox.UnloadContent();
        _tracksPage.UnloadContent();
    }

    private async void MenuClickHandler(object sender, RadRoutedEventArgs e)
    {
        // The clicked item's Tag is passed to HandleAlbumMenu together with this
        // integer-to-command table and the selected album's id.
        var hashCmd = new Dictionary<int, RelayCommand>
        {
            { 0, _albumVm.EnqueueNextCommand },
            { 1, _albumVm.EnqueueLastCommand },
            { 2, _albumVm.AteCommand },
            { 3, _albumVm.ChangePictureCommand },
            { 4, _albumVm.ViewOriginalCommand },
            { 5, _albumVm.DeleteCommand },
            { 6, null! },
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
            { 22, _albumVm.ExecScriptCommand},
            { 24, null! }
        };

        // Relies on _vm.SelectedAlbum having been set by AlbumMenuOpeningAction or
        // OnAlbumSelectedAction before the menu is clicked.
        int albumId = _vm.SelectedAlbum!.AlbumId;
        await GeneralAppHelpers.HandleAlbumMenu(((RadMenuItem)sender).Tag, albumId, hashCmd);
    }

    public void UndoChanges() { }
    public string SelectedFolder => string.Empty;

    private async Task OnLabelSelected(LabelSelectedEvent data)
    {
        // The whole page is hidden while the new label loads, so the previous label's content does
        // not show during the awaits. It is shown again at the end even when no label is found.
        Root.Visibility = Visibility.Collapsed;
        GlobalViewStates.ActiveViewType = ViewTypes.LabelDetails;
        // The view change is published before loading starts, and it is awaited.
        await _eventAggregator.PublishAsync(new ViewChangedEvent());

        // Each new label opens on the Discography tab, whichever tab was showing before.
        DiscographyButton.IsSelected = true;
        ArtistsButton.IsSelected = false;
        AllTracksButton.IsSelected = false;
        BiographyButton.IsSelected = false;
        SublabelsButton.IsSelected = false;

        DiscographyGrid.Visibility = Visibility.Visible;
        ArtistsRoot.Visibility = Visibility.Collapsed;
        AllTracksGrid.Visibility = Visibility.Collapsed;
        BiographyGrid.Visibility = Visibility.Collapsed;
        SublabelsGrid.Visibility = Visibility.Collapsed;

        // GetSpecificLabel is tried first. When it returns null, GetLabelOnly is
        // used instead, so a label can still open with its plain details. If both fail, _vm.Label
        // stays null and every list keeps what it held before.
        var specificLabel = await _labelViewBusiness.GetSpecificLabel(data.LabelId);
        
        if (specificLabel != null)
        {
            _vm.Label = specificLabel;

        }
        else
        {
            _vm.Label = await _labelViewBusiness.GetLabelOnly(data.LabelId);
        }

        if (_vm.Label != null)
        {
            // The profile is copied from the label before RefreshAsync fills the lists and
            // FormattedBio.
            _vm.Profile = _vm.Label.Profile;

            await _vm.RefreshAsync(_vm.Label);

            // Remembers the label globally as the last one opened.
            HeliumGlobal.Instance.LastLabelId = _vm.Label.LabelId;

            TbBio.Text = _vm.FormattedBio;

            // The tracks page gets the new collection first and is then rebound, so the grid
            // reloads from it.
            _tracksPage.UpdateItemSource(_vm.AllTracks);
            _tracksPage.Rebind(true, true);

            _albumVm.Albums = _vm.Albums;
            AlbumsListbox.SetItemSource(_vm.Albums);

            _artistVm.Artists = _vm.Artists;
            ArtistsListbox.SetItemSource(_vm.Artists);

            // The sublabel list is given both to the shared view model and directly to lbLabels.
            _labelViewVm.Labels = _vm.SubLabelss;
            lbLabels.ItemsSource = _vm.SubLabelss;
        }

        // Templates are applied again after the item sources change, and scrolling of the albums
        // list is disabled.
        ApplyTemplates();
        AlbumsListbox.DisableScroll();
        Root.Visibility = Visibility.Visible;
        GeneralAppHelpers.GetMainWindow.UpdateStatusBar("");
        GeneralAppHelpers.GetMainWindow.EnableNavigationButtons(true);
    }

    private void OnOptionsUpdated(OptionsUpdatedEvent data)
    {
        _tracksPage.UpdateOptions();
        // Options can change key assignments, so the shortcuts are rebuilt.
        BindShortCuts();
    }

    private void OnRedrawAlbumView(RedrawAlbumViewEvent data)
    {
        AlbumsListbox.RefreshItems();
    }

    private async Task OnFilesTagged(FilesTaggedEvent data)
    {
        // Tracks are reloaded for the label currently shown. When no label is loaded, nothing is
        // reloaded.
        if (_vm.Label != null)
        {
            var tracks = await _trackViewBusiness.AllTracksForLabelAsync(_vm.Label.LabelId);
            // The track list is replaced with a new collection and the tracks page is rebound to
            // it; albums and artists are not reloaded here.
            _vm.AllTracks = tracks.ToObservableCollection();
            _tracksPage.UpdateItemSource(_vm.AllTracks);
            _tracksPage.Rebind(true, true);
        }
    }

    private void OnAlbumCollectionChanged(AlbumCollectionChangedEvent data)
    {
        // Only albums of the label currently shown cause a redraw; events for other albums are
        // ignored.
        var album = _vm.Albums.FirstOrDefault(x => x.AlbumId == data.AlbumId);
        if (album != null)
        {
            album.AlbumId = album.AlbumId;
            AlbumsListbox.RefreshItems();
        }
    }

    private void OnAlbumCollectionChangedUpdatedIdOnly(AlbumCollectionChangedUpdatedIdOnlyEvent data)
    {
        var album = _vm.Albums.FirstOrDefault(x => x.AlbumId == data.AlbumId);
        if (album != null)
        {
            album.AlbumId = album.AlbumId;
        }
    }

    private void OnAlbumCollectionsChanged(AlbumCollectionsChangedEvent data)
    {
        AlbumsListbox.RefreshItems();
    }

    private void OnQuickTagEditorChanged(QuickTagEditorChangedEvent data)
    {
        // The quick tag editor events act on the tracks page only while the active view is not
        // ImHome.
        if (GlobalViewStates.ActiveViewType != ViewTypes.ImHome)
        {
            // Passes change as false to the tracks page's toggle.
            ToggleQuickTagEditor(false);
        }
    }

    private void OnQuickTagEditorResized(QuickTagEditorResizedEvent data)
    {
        if (GlobalViewStates.ActiveViewType != ViewTypes.ImHome)
        {
            // The tracks page's quick tag column takes the width stored in HeliumGlobal.
            _tracksPage.QtColumnDef.Width = new GridLength(HeliumGlobal.Instance.MyComputerQtWidth);
        }
    }

    private void OnQuickTagEditorTemplateChanged(QuickTagEditorTemplateChangedEvent data)
    {
        _tracksPage.QuickTagUserControl.Populate();
    }

    private void LbLabels_OnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
    {
        // The wheel event is marked handled so the list does not scroll itself. The first
        // ScrollViewer inside lbLabels is moved by one offset unit per event, whatever the size of
        // Delta. A positive Delta scrolls up. First() throws if the list contains no ScrollViewer.
        e.Handled = true;
        var sv = lbLabels.ChildrenOfType<ScrollViewer>().First();
        if (e.Delta > 0)
        {
            sv.ScrollToVerticalOffset(sv.VerticalOffset - 1.0);
        }
        else
        {
            sv.ScrollToVerticalOffset(sv.VerticalOffset + 1.0);
        }
    }
    #region Helpers

    private void InternalScrollToArtist(string s)
    {
        // Matches on the sort-order name when UseSortOrder is on, and on the display name
        // otherwise. In both cases the match is case-insensitive and uses the invariant culture,
        // and the first artist in list order wins.
        var artist = HeliumGlobal.Instance.UseSortOrder 
                        ? _artistVm.Artists.FirstOrDefault(x => x.ArtistSortOrder.StartsWith(s, StringComparison.InvariantCultureIgnoreCase)) 
                        : _artistVm.Artists.FirstOrDefault(x => x.ArtistName!.StartsWith(s, StringComparison.InvariantCultureIgnoreCase));

        if (artist != null)
        {
            // Scrolling into view is enabled only around this call and then switched off again, so
            // only this programmatic scroll can move the list.
            ArtistsListbox.ArtistsListBox.IsScrollIntoViewEnabled = true;
            ArtistsListbox.ArtistsListBox.ScrollIntoView(artist);
            ArtistsListbox.ArtistsListBox.IsScrollIntoViewEnabled = false;
        }
    }

    private void ArtistRadMenuItem_OnClick(object sender, RadRoutedEventArgs e)
    {
        // Artist menu items act on the list's selected artist, and nothing happens when no artist
        // is selected.
        var artist = ArtistsListbox.SelectedArtist();
        if (artist == null)
            return;

        int artistId = artist.ArtistId;
        // The item's Tag must hold a boxed int, or the cast throws. Tags 0 to 5 each run one
        // artist command with the artist's id; any other tag is ignored.
        switch ((int)((RadMenuItem)sender).Tag)
        {
            case 0:
                _artistVm.ChangeArtistPictureCommand?.Execute(artistId);
                break;
            case 1:
                _artistVm.ViewOriginalCommand?.Execute(artistId);
                break;
            case 2:
                _artistVm.EditArtistCommand?.Execute(artistId);
                break;
            case 3:
                _artistVm.DownloadArtistPictureCommand?.Execute(artistId);
                break;
            case 4:
                _artistVm.ClearArtistPictureCommand?.Execute(artistId);
                break;
            case 5:
                _artistVm.RenameArtistCommand?.Execute(artistId);
                break;
        }
    }

    #endregion
}
