/*
 * Shows albums in a Telerik list box backed by an AlbumViewModel that the control creates and
 * owns. The constructor wires the view model's redraw and select callbacks, drag-and-drop,
 * double-click, letter navigation and event-aggregator subscriptions, then attaches a cached or
 * newly built context menu. The host drives the control through public methods: it sets templates
 * and filters, rebinds or unloads the item source, refreshes items, and collects tracks for the
 * chosen albums through the album business service. Typed keys build up a search string that a 650
 * ms timer resets. An album id stored through SelectAlbumByIdAction is applied later by
 * RestoreSelectedAlbum.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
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
using Helium.App.Models.Templates;
using Helium.App.Models.Types;
using Helium.App.ViewModels;
using Telerik.Windows.Controls;
using Telerik.Windows.DragDrop;
using GiveFeedbackEventArgs = Telerik.Windows.DragDrop.GiveFeedbackEventArgs;
using Helium.Models;

namespace Helium.App.UserControls;

public partial class TracksAlbumUserControl : UserControl
{
    /// <summary>
    /// -1 means no album is waiting to be selected. SelectAlbumByIdAction writes an id here, and
    /// RestoreSelectedAlbum applies it and sets it back to -1.
    /// </summary>
    private int _storedAlbumId = -1;

    private readonly AlbumViewModel _albumVm;

    public int NumberOfAlbums => _albumVm?.Albums == null ? 0 : _albumVm.Albums.Count;

    /// <summary>
    /// True while keys are being typed. The key handler sets it; the timer tick and the arrow keys
    /// clear it. LookupAlbumByKeyboardSearch moves keyboard focus to the found item only when it is
    /// false.
    /// </summary>
    private bool _isKeyboardSearch;

    /// <summary>
    /// timer to reset the keyboard search string
    /// </summary>
    private readonly DispatcherTimer _keyboardTimer = new() { Interval = TimeSpan.FromMilliseconds(650) };
    /// <summary>
    /// Characters typed so far. Each accepted key appends to it, and it is emptied when the timer
    /// fires or an arrow key is pressed.
    /// </summary>
    private string _keyboardSearchExpr = string.Empty;

    public TracksAlbumUserControl()
    {
        InitializeComponent();

        _albumVm = new AlbumViewModel();
        // Refreshes only the image control inside one album's container instead of the whole list.
        // An empty image path is ignored. If the album has no generated container, nothing
        // happens.
        _albumVm.RedrawItemAction += (id, newImagePath) =>
        {
            if (!string.IsNullOrEmpty(newImagePath))
            {
                var res = AlbumsListBox.Items.OfType<HeliumAlbum>().FirstOrDefault(x => x.AlbumId == id);
                if (res is not null)
                {
                    if (AlbumsListBox.ItemContainerGenerator.ContainerFromItem(res) is RadListBoxItem
                        container)
                    {
                        container.FindVisualChilds<AlbumImageUserControlEx>().FirstOrDefault()?.Refresh(newImagePath);
                    }
                }
            }
        };

        // The argument is ignored. Every parent redraw refreshes the entire item view.
        _albumVm.RedrawParentAction += i => { AlbumsListBox.Items.Refresh(); };

        // Only records the id. The selection is applied when RestoreSelectedAlbum is called.
        _albumVm.SelectAlbumByIdAction = (albumId) => { _storedAlbumId = albumId; };

        // The tick fires 650 ms after the last key, because each key restarts the timer. The flag
        // is cleared before this last lookup so that it moves focus to the found container; the
        // expression is then emptied so the next key starts a new search. Example: typing B then E
        // quickly searches "B", then "BE"; 650 ms after E, "BE" runs once more with focus, then
        // the search resets.
        _keyboardTimer.Tick += (_, _) =>
                               {
                                   _keyboardTimer.Stop();
                                   _isKeyboardSearch = false;

                                   LookupAlbumByKeyboardSearch();

                                   _keyboardSearchExpr = string.Empty;
                               };


        // add event handler for drag'n'drop to playlist

        DragDropManager.AddDragInitializeHandler(AlbumsListBox, OnDragInit);
        // Drag feedback is handled entirely by the shared helper.
        DragDropManager.AddGiveFeedbackHandler(AlbumsListBox, OnGiveFeedback);


        AlbumsListBox.AddHandler(Control.MouseDoubleClickEvent, new RoutedEventHandler(AlbumOnMouseDoubleClick));

        // Gives the list box's XAML bindings the view model as their source.
        AlbumsListBox.DataContext = _albumVm;

        // Scroll to letter
        LettersUserControl.LetterSelectedAction += PerformScrollToLetter;

        // The letters strip is made visible only when HideLettersNavigation is false. Otherwise it
        // keeps the visibility set in XAML.
        if (!HeliumGlobal.Instance.HideLettersNavigation)
        {
            LettersUserControl.Visibility = Visibility.Visible;
        }

        // One-way binding of the letters list to the view model's Letters. Rebind later assigns
        // ItemsSource directly, which replaces this binding.
        var b = new Binding { Path = new PropertyPath("Letters"), Mode = BindingMode.OneWay };
        LettersUserControl.DataContext = _albumVm;
        LettersUserControl.LettersListbox.SetBinding(ItemsControl.ItemsSourceProperty, b);

        // Three subscriptions: a context menu change rebuilds the menu, a redraw request resets
        // the templates, and a picture change refreshes a single album.
        ServiceLocator.Instance.EventAggregator.Subscribe<AlbumViewContextMenuChangedEvent>(OnAlbumViewContextMenuChanged);
        ServiceLocator.Instance.EventAggregator.Subscribe<RedrawAlbumViewEvent>(OnRedrawAlbumView);
        ServiceLocator.Instance.EventAggregator.Subscribe<AlbumPictureChangedEvent>(OnAlbumPictureChanged);

        RebuildContextMenu();
    }

    /// <summary>
    /// Clearing the cached menu forces RebuildContextMenu to build a new one from the menu file
    /// instead of reusing the old one.
    /// </summary>
    private void OnAlbumViewContextMenuChanged(AlbumViewContextMenuChangedEvent @event)
    {
        ContextMenuCacheService.TracksAlbumMenu = null;
        RebuildContextMenu();
    }

    /// <summary>
    /// The album menu is shared through ContextMenuCacheService. The menu is built only when the
    /// cache is empty; otherwise the cached menu is attached to this list box.
    /// </summary>
    private void RebuildContextMenu()
    {
        if (ContextMenuCacheService.TracksAlbumMenu is null)
        {
            var menu = ContextMenuBuilder.Build(
                TalrofenHelpers.AlbumContextMenuFile,
                _albumVm.ContextMenuHandlerCommand,
                ContextMenuTypes.AlbumView,
                AlbumMenuOpeningAction);

            RadContextMenu.SetContextMenu(AlbumsListBox, menu);
            ContextMenuCacheService.TracksAlbumMenu = menu;
        }
        else
        {
            RadContextMenu.SetContextMenu(AlbumsListBox, ContextMenuCacheService.TracksAlbumMenu);
        }
    }

    /// <summary>
    /// Runs when the menu opens. It enables the items that apply to the current selected album and
    /// stamps that album's id on the menu, so the command handlers know which album they act on.
    /// </summary>
    private void AlbumMenuOpeningAction(RadContextMenu menu)
    {
        ContextMenuBuilder.EnableAlbumItems(menu, _albumVm.ContextMenuHandlerCommand, _albumVm.SelectedAlbumId);
        menu.StampAlbumId(_albumVm.SelectedAlbumId);
    }

    #region Scroll to Letter

    /// <summary>
    /// Scroll the list to the first album starting with the given string
    /// if found
    /// </summary>
    /// <param name="s">the string to search for - first letter counts</param>
    private void PerformScrollToLetter(string s)
    {
        // Matches only on album name, ignoring case under the invariant culture. The first match
        // in the current list order wins.
        var res = _albumVm.Albums.FirstOrDefault(x => x.AlbumName.StartsWith(s, StringComparison.InvariantCultureIgnoreCase));
        if (res is not null)
        {
            ScrollToItemDeferred(res);
        }
    }

    /// <summary>
    /// Creates a new 400 ms timer on each call; it runs once because it stops itself.
    /// Scroll-into-view is switched on briefly and then restored, because keyboard search leaves it
    /// off.
    /// </summary>
    private void ScrollToItemDeferred(HeliumAlbum album)
    {
        var scrollTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(400) };
        scrollTimer.Tick += (_, _) =>
                            {
                                scrollTimer.Stop();

                                var autoScrollState = AlbumsListBox.IsScrollIntoViewEnabled;
                                AlbumsListBox.IsScrollIntoViewEnabled = true;
                                AlbumsListBox.ScrollIntoView(album);
                                AlbumsListBox.IsScrollIntoViewEnabled = autoScrollState;
                            };
        scrollTimer.Start();
    }


    #endregion

    public void RefreshReleaseType(ReleaseTypeChangedEvent data)
    {
        _albumVm.RefreshReleaseType(data);
    }

    public void BindShortCuts()
    {
        // Clearing first means repeated calls do not stack duplicate key bindings.
        AlbumsListBox.InputBindings.Clear();

        // Maps each shortcut action to a view model command; KeyMapper attaches the configured
        // keys to the list box.
        var map = new Dictionary<AvailableKeyCommands, RelayCommand>
                  {
                      { AvailableKeyCommands.TagEditor, _albumVm.TagEditorCommand },
                      { AvailableKeyCommands.AdvancedTagEditor, _albumVm.AteCommand },
                      { AvailableKeyCommands.DefaultTagEditor, _albumVm.DefaultTagEditorCommand },
                      { AvailableKeyCommands.PlayNow, _albumVm.PlayCommand },
                      { AvailableKeyCommands.QueueNext, _albumVm.EnqueueNextCommand },
                      { AvailableKeyCommands.QueueLast, _albumVm.EnqueueLastCommand },
                      { AvailableKeyCommands.ChangePicture, _albumVm.ChangeSelectedPictureCommand },
                      { AvailableKeyCommands.DownloadPicture, _albumVm.DownloadSelectedAlbumPictureCommand },
                      { AvailableKeyCommands.ExploreInWindowsExplorer, _albumVm.ExploreFolderCommand }
                  };

        KeyMapper.MapCommandToKeys(AlbumsListBox, map);
    }

    public void RefreshWithFilter()
    {
        _albumVm.RefreshWithFilterSimilar();
    }

    /// <summary>
    /// Unlike AlbumCollectionChanged, this does not refresh the list view. An unknown id has no
    /// effect.
    /// </summary>
    public void AlbumCollectionChangedUpdateIdOnly(int albumId)
    {
        var album = _albumVm.Albums.FirstOrDefault(x => x.AlbumId == albumId);

        if (album is not null)
        {
            //just to call the nofify from the MVVM..
            album.AlbumId = album.AlbumId;
        }
    }

    public void AlbumCollectionChanged(int albumId)
    {
        var album = _albumVm.Albums.FirstOrDefault(x => x.AlbumId == albumId);

        if (album is not null)
        {
            //just to call the nofify from the MVVM..
            album.AlbumId = album.AlbumId;
        }

        // The whole list is refreshed even when the album id was not found.
        AlbumsListBox.Items.Refresh();
    }

    public void AlbumCollectionsChanged()
    {
        AlbumsListBox.Items.Refresh();
    }

    public List<HeliumTrack> SelectedFiles()
    {
        // In multi-select mode the result joins the tracks of every album marked IsSelected. If
        // none are marked, it is an empty list. In single mode it returns null when no album is
        // selected.
        if (HeliumGlobal.Instance.MultiSelectAlbums)
        {
            // are there any albums selected
            var selAlbums = _albumVm.Albums.Where(x => x.IsSelected);

            // create tracklist
            var tracks = new List<HeliumTrack>();
            foreach (var album in selAlbums)
            {
                // Makes one business call per selected album; tracks are appended in album order.
                var albumTracks = ServiceLocator.Instance.AlbumViewBusiness.GetTracksForAlbum(album.AlbumId).ToList();
                tracks.AddRange(albumTracks);
            }

            return tracks;
        }

        if (_albumVm.SelectedAlbum is null)
        {
            return null;
        }

        return ServiceLocator.Instance.AlbumViewBusiness.GetTracksForAlbum(_albumVm.SelectedAlbum.AlbumId).ToList();
    }

    public HeliumAlbum SelectedAlbum()
    {
        return _albumVm.SelectedAlbum;
    }


    public RelayCommand SetReleaseTypeCommand()
    {
        return _albumVm.SetReleaseTypeCommand;
    }

    public IMFileList AllFilesInView()
    {
        return _albumVm.AllFilesInView;
    }

    public IEnumerable<HeliumAlbum> SelectedAlbums()
    {
        // In multi-select mode this returns the marked albums, or all albums when none are marked.
        // In single mode it returns all albums, not the selected one. The Where query is deferred,
        // so it reflects IsSelected at the time it is enumerated.
        if (HeliumGlobal.Instance.MultiSelectAlbums)
        {
            // are there any albums selected?
            IEnumerable<HeliumAlbum> selAlbums = _albumVm.Albums.Count(x => x.IsSelected) > 0
                                ? _albumVm.Albums.Where(x => x.IsSelected)
                                : _albumVm.Albums;

            return selAlbums;
        }

        return _albumVm.Albums;
    }

    public async Task<IEnumerable<HeliumAlbum>> GetAlbumsFromAlbumIdsAsListAsync(HashSet<int> albumIds)
    {
        return await _albumVm.GetAbumsFromAlbumIdsAsList(albumIds);
    }




    /// <summary>
    /// Picks albums by the same rules as SelectedAlbums, but copies them into a list first, then
    /// joins each album's tracks in that order.
    /// </summary>
    public List<HeliumTrack> GetSelectedAlbumTracks()
    {
        // create list of tracks
        var tracks = new List<HeliumTrack>();

        List<HeliumAlbum> albums = null;

        if (HeliumGlobal.Instance.MultiSelectAlbums)
        {
            albums = _albumVm.Albums.Count(x => x.IsSelected) > 0
                         ? _albumVm.Albums.Where(x => x.IsSelected).ToList()
                         : _albumVm.Albums.ToList();
        }
        else
        {
            albums = _albumVm.Albums.ToList();
        }

        foreach (var album in albums)
        {
            var alblst = ServiceLocator.Instance.AlbumViewBusiness.GetTracksForAlbum(album.AlbumId);
            tracks.AddRange(alblst);
        }

        return tracks;
    }

    public void ClearAlbumScope()
    {
        _albumVm.ClearOrgAlbums();
    }

    public async Task UpdateAlbums(List<HeliumTrack> tracks)
    {
        // The HashSet removes duplicate ids. Example: tracks from albums 3, 3 and 7 give {3, 7},
        // so each album is loaded once.
        var albumIds = new HashSet<int>();
        try
        {
            // extract album ids
            foreach (var tr in tracks)
            {
                albumIds.Add(tr.AlbumId);
            }

            await _albumVm.GetAbumsFromAlbumIds(albumIds);

            // The ItemsSource assignment is sent to the UI thread through the helper.
            GeneralAppHelpers.InvokeOnUiThread(() => AlbumsListBox.ItemsSource = _albumVm.Albums);
        }
        catch (Exception e)
        {
            // Failures, including a null track list, are logged as a warning and not rethrown. The
            // list keeps its previous items.
            ServiceLocator.Instance.Log.Warning("Error updating albums from tracks. " + e.Message);
        }
    }


    /// <summary>
    /// Set Interface Refs
    /// </summary>
    /// <param name="refresher"></param>
    /// <param name="selectFile"></param>
    public void BindInterfaces(IRefresh refresher, ISelectFile selectFile)
    {
        _albumVm.BindInterfaces(refresher, selectFile);
    }

    /// <summary>
    /// Modes other than Albums and Cards leave both templates null, which clears the panel and item
    /// template. A missing resource also gives null, because of TryFindResource and the as cast.
    /// </summary>
    public void SetTemplates(TracklistViewModes mode)
    {
        // app might be shutting down already..
        // just return..
        if (Application.Current?.Dispatcher?.HasShutdownStarted ?? false)
        {
            return;
        }

        ItemsPanelTemplate itPanelTemplate = null;
        DataTemplate dataTemplate = null;

        if (mode == TracklistViewModes.Albums)
        {
            // UseOptimizedAlbumTemplate selects the slim thumbnail template.
            var templateKey = HeliumGlobal.Instance.UseOptimizedAlbumTemplate
                                  ? "AlbumThumbnailTemplateSlim"
                                  : "AlbumThumbnailTemplate";
            dataTemplate = TryFindResource(templateKey) as DataTemplate;
            itPanelTemplate = TryFindResource("AlbumThumbnailsItemsPanelTemplate") as ItemsPanelTemplate;
        }
        else if (mode == TracklistViewModes.Cards)
        {
            dataTemplate = TryFindResource("AlbumCardviewTemplate") as DataTemplate;
            itPanelTemplate = TryFindResource("AlbumCardViewItemsPanelTemplate") as ItemsPanelTemplate;
        }

        AlbumsListBox.ItemsPanel = itPanelTemplate;
        AlbumsListBox.ItemTemplate = dataTemplate;
    }

    /// <summary>
    /// Sets all three filter values first and then refreshes once, so the filter is applied with
    /// every value in place.
    /// </summary>
    public void SetFilters(string filterString, bool isFavourite, double ratingFilter)
    {
        _albumVm.FilterString = filterString;
        _albumVm.IsFavourite = isFavourite;
        _albumVm.RatingFilter = ratingFilter;
        _albumVm.RefreshWithFilterSimilar();
    }


    public bool IsFilterActive => _albumVm.FilterActive;


    /// <summary>
    /// Assigns both item sources directly; this undoes UnloadContent.
    /// </summary>
    public void Rebind()
    {
        AlbumsListBox.ItemsSource = _albumVm.Albums;
        LettersUserControl.LettersListbox.ItemsSource = _albumVm.Letters;
    }

    public void UnloadContent()
    {
        // clear items
        AlbumsListBox.ItemsSource = null;

        //dispose letters
        LettersUserControl.Clear();
    }

    public List<HeliumAlbum> ShownAlbums()
    {
        return _albumVm.Albums.ToList();
    }

    /// <summary>
    /// In multi-select mode this is true if any album is marked or a single album is selected.
    /// </summary>
    public bool ViewHasFiles()
    {
        if (HeliumGlobal.Instance.MultiSelectAlbums)
        {
            // are there any albums selected
            return _albumVm.Albums.Count(x => x.IsSelected) > 0 ||
                   _albumVm.SelectedAlbum is not null;
        }

        return _albumVm.SelectedAlbum is not null;
    }

    /// <summary>
    /// Always applies the full thumbnail template and item style, whatever the optimized-template
    /// setting or current view mode, and then refreshes the items.
    /// </summary>
    public void OnRedrawAlbumView(RedrawAlbumViewEvent data)
    {
        // app might be shutting down already..
        // just return..
        if (Application.Current?.Dispatcher?.HasShutdownStarted ?? false)
        {
            return;
        }

        DataTemplate dataTemplate = TryFindResource("AlbumThumbnailTemplate") as DataTemplate;
        ItemsPanelTemplate itPanelTemplate = TryFindResource("AlbumThumbnailsItemsPanelTemplate") as ItemsPanelTemplate;

        AlbumsListBox.ItemContainerStyle = TryFindResource("RadListBoxItemStyle") as Style;
        AlbumsListBox.ItemsPanel = itPanelTemplate;
        AlbumsListBox.ItemTemplate = dataTemplate;
        AlbumsListBox.Items.Refresh();
    }

    public void OnRefreshAlbumView()
    {
        AlbumsListBox.Items.Refresh();
    }
    /// <summary>
    /// Albums missing from the business cache are ignored. Otherwise RedrawItemAction refreshes
    /// that single container with the cached image path.
    /// </summary>
    private void OnAlbumPictureChanged(AlbumPictureChangedEvent e)
    {
        // refresh that container only please!
        var album = ServiceLocator.Instance.AlbumViewBusiness.AlbumFromCache(e.AlbumId);
        if (album is null)
        {
            return;
        }

        _albumVm.RedrawItemAction?.Invoke(e.AlbumId, album.AlbumImage);
    }

    #region events

    /// <summary>
    /// A null SelectedItem clears the view model's selection.
    /// </summary>
    private void AlbumsListBox_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        // Set the viewModels selected album
        // if needed
        _albumVm.SelectedAlbum = (HeliumAlbum)AlbumsListBox.SelectedItem;
    }

    /// <summary>
    /// Replaces the default wheel scrolling with a fixed AlbumScrollStep per event; only the sign
    /// of Delta is used. Example: offset 300, step 120, wheel up gives 180.
    /// </summary>
    private void AlbumsListBox_OnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
    {
        e.Handled = true;

        var scrollViewer = AlbumsListBox.ChildrenOfType<ScrollViewer>().First();

        var offset = e.Delta > 0
                         ? scrollViewer.VerticalOffset - HeliumGlobal.Instance.AlbumScrollStep
                         : scrollViewer.VerticalOffset + HeliumGlobal.Instance.AlbumScrollStep;

        scrollViewer.ScrollToVerticalOffset(offset);
    }

    private void AlbumsListBox_OnPreviewKeyDown(
        object sender,
        KeyEventArgs e)
    {
        // Any of Ctrl, Shift, Alt or Windows counts as a modifier.
        var modifiers = Keyboard.Modifiers;
        var modifiersPressed = (modifiers & ModifierKeys.Control) == ModifierKeys.Control ||
                               (modifiers & ModifierKeys.Shift) == ModifierKeys.Shift ||
                               (modifiers & ModifierKeys.Alt) == ModifierKeys.Alt ||
                               (modifiers & ModifierKeys.Windows) == ModifierKeys.Windows;


        // Enter without modifiers opens the album details. The key is marked handled even when no
        // album is selected.
        if (e.Key == Key.Enter && !modifiersPressed)
        {
            e.Handled = true;
            if (_albumVm.SelectedAlbum is not null)
            {
                GeneralAppHelpers.GetMainWindow.ShowAlbumsDetails(_albumVm.SelectedAlbum.AlbumId, true);
            }

            return;
        }

        // stop any keydown search
        if (e.Key is Key.Up or Key.Down or Key.Left or Key.Right)
        {
            // Arrow keys cancel a pending search and turn scroll-into-view back on so that normal
            // navigation scrolls. The key is not marked handled, so the list still moves.
            _keyboardTimer.Stop();
            _isKeyboardSearch = false;
            _keyboardSearchExpr = string.Empty;
            AlbumsListBox.IsScrollIntoViewEnabled = true;

            return;
        }

        // no modifiers
        if (modifiersPressed)
        {
            // Keys with modifiers never enter the search.
            return;
        }

        // Only A–Z, the top-row digits and space are accepted; numpad keys are not.
        if (e.Key is not (>= Key.A and <= Key.Z or >= Key.D0 and <= Key.D9 or Key.Space)) // only letters, digits and space
        {
            return;
        }

        // text key search..
        var key = e.Key switch
                  {
                      Key.D0 => "0",
                      Key.D1 => "1",
                      Key.D2 => "2",
                      Key.D3 => "3",
                      Key.D4 => "4",
                      Key.D5 => "5",
                      Key.D6 => "6",
                      Key.D7 => "7",
                      Key.D8 => "8",
                      Key.D9 => "9",
                      Key.Space => " ",
                      _ => e.Key.ToString()
                  };

        // Restarting the timer on each key keeps the search string growing until the user pauses
        // for 650 ms.
        _isKeyboardSearch = true;
        _keyboardTimer.Stop();
        _keyboardTimer.Start();

        _keyboardSearchExpr += key;

        // Searches at once on each key without moving focus; focus moves only on the final
        // timer-driven lookup.
        LookupAlbumByKeyboardSearch();
    }



    private void LookupAlbumByKeyboardSearch()
    {
        //Search first over Albums

        if (_albumVm.Albums is null)
        {
            return;
        }

        // The searched field follows the template's first sort field: artist or album name.
        // UseSortOrder switches to the sort-order versions of those fields.
        var albumViewTemplate = HeliumGlobal.Instance.AlbumViewTemplate;


        HeliumAlbum res;
        if (HeliumGlobal.Instance.UseSortOrder)
        {
            // Prefix match that ignores case under the current culture. The first match in the
            // current list order wins.
            res = albumViewTemplate.SortField1 == AlbumViewSortFields.Artist
                      ? _albumVm.Albums.FirstOrDefault(x => x.ArtistSortOrder.StartsWith(_keyboardSearchExpr, true, CultureInfo.CurrentCulture))
                      : _albumVm.Albums.FirstOrDefault(x => x.AlbumSortOrder.StartsWith(_keyboardSearchExpr, true, CultureInfo.CurrentCulture));
        }
        else
        {
            res = albumViewTemplate.SortField1 == AlbumViewSortFields.Artist
                      ? _albumVm.Albums.FirstOrDefault(x => x.AlbumArtist.StartsWith(_keyboardSearchExpr, true, CultureInfo.CurrentCulture))
                      : _albumVm.Albums.FirstOrDefault(x => x.AlbumName.StartsWith(_keyboardSearchExpr, true, CultureInfo.CurrentCulture));
        }


        // With no match the selection stays as it is, and the search string is kept.
        if (res is null)
        {
            return;
        }

        // Only scroll to newly selected item..
        AlbumsListBox.IsScrollIntoViewEnabled = true;
        // Scroll-into-view is on only around this assignment, so the new selection is brought into
        // view.
        AlbumsListBox.SelectedItem = res;

        if (!_isKeyboardSearch)
        {
            // UpdateLayout makes sure the container exists before focusing it, so keyboard focus
            // follows the found album once typing stops.
            AlbumsListBox.UpdateLayout();

            if (AlbumsListBox.ItemContainerGenerator.ContainerFromItem(res) is RadListBoxItem listBoxItem)
            {
                listBoxItem.Focus();
            }
        }

        // Turned off again so other selection changes do not scroll the list automatically; the
        // arrow keys turn it back on.
        AlbumsListBox.IsScrollIntoViewEnabled = false;
    }

    /// <summary>
    /// Same action as pressing Enter: opens the details of the selected album.
    /// </summary>
    private void AlbumOnMouseDoubleClick(object sender, RoutedEventArgs e)
    {
        if (_albumVm.SelectedAlbum is not null)
        {
            GeneralAppHelpers.GetMainWindow.ShowAlbumsDetails(_albumVm.SelectedAlbum.AlbumId, true);
        }
    }
    #endregion


    #region Drag&Drop
    /// <summary>
    /// A drag starts only when the single SelectedAlbum has tracks, even in multi-select mode. The
    /// helper builds the drag data from those tracks and the album's name with artist.
    /// </summary>
    private void OnDragInit(object sender, DragInitializeEventArgs e)
    {
        var s = ServiceLocator.Instance.AlbumViewBusiness;

        if (_albumVm.SelectedAlbum is not null)
        {
            var selTracks = s.GetTracksForAlbum(_albumVm.SelectedAlbum.AlbumId);

            if (selTracks is not null && selTracks.Count > 0)
            {
                GeneralAppHelpers.OnDragInit(e, selTracks.ToList(), _albumVm.SelectedAlbum.AlbumNameWithArtist);
            }
        }
    }

    private static void OnGiveFeedback(object sender, GiveFeedbackEventArgs e)
    {
        GeneralAppHelpers.OnGiveFeedback(e);
    }
    #endregion

    /// <summary>
    /// Does nothing when no id is waiting. If the stored id is not in the list, the selection is
    /// cleared. The id is then reset, so each stored id is applied once.
    /// </summary>
    public void RestoreSelectedAlbum()
    {
        if (_storedAlbumId == -1)
        {
            return;
        }

        var album = _albumVm.Albums.FirstOrDefault(x => x.AlbumId == _storedAlbumId);
        AlbumsListBox.SelectedItem = album;

        // Scroll-into-view is switched on only for this call, then set back to its previous value.
        var autoScrollState = AlbumsListBox.IsScrollIntoViewEnabled;
        AlbumsListBox.IsScrollIntoViewEnabled = true;
        AlbumsListBox.ScrollIntoView(album);
        AlbumsListBox.IsScrollIntoViewEnabled = autoScrollState;

        _storedAlbumId = -1;
    }
}
