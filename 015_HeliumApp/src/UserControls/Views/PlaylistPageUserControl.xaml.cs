/*
 * Hosts a page with two lists, regular playlists and smart playlists, beside one shared tracks
 * page that shows the tracks of whichever playlist is selected. Two view models, PlaylistsVm and
 * SmpVm, are built on the same PlaylistTrackView. The toggle buttons set _playlistsActive, which
 * decides which list, view model, filter and cog menu are in use. Selecting a playlist loads its
 * tracks, and pending reorder changes are queued and saved when the selection moves, when content
 * unloads, or through the save action. Application events received through the event aggregator
 * repopulate the lists. Drag and drop adds tracks to a playlist or moves a playlist into a folder.
 */
#region Using

using Helium.Abstractions.Interfaces.Models;
using Helium.App.Classes;
using Helium.App.Dal.Interfaces;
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
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.DragDrop;
using Telerik.Windows.DragDrop.Behaviors;
using TextBox = System.Windows.Controls.TextBox;
using Helium.Models;
using Telerik.Windows;

#endregion

namespace Helium.App.UserControls.Views;

/// <summary>
/// Interaction logic for PlaylistPageUserControl.xaml
/// </summary>
public partial class PlaylistPageUserControl : HelpBaseUserControl, IPlaylistPage, Helium.App.Infrastructure.Interfaces.IActiveView, IEventAwareControl, IContentUnloader
{
    /// <summary>
    /// Services come from the service locator before the view models are built. The _tracksPage
    /// field initializer has already run, so its PlaylistTrackView exists and both view models
    /// write into the same grid.
    /// </summary>
    public PlaylistPageUserControl()
    {
        InitializeComponent();
        EventAggregator = Infrastructure.Bootstrapper.ServiceLocator.Instance.EventAggregator;
        PlaylistBusiness = Infrastructure.Bootstrapper.ServiceLocator.Instance.PlaylistBusiness;
        AlbumViewBusiness = Infrastructure.Bootstrapper.ServiceLocator.Instance.AlbumViewBusiness;
        TracksCache = Infrastructure.Bootstrapper.ServiceLocator.Instance.TracksCache;
        ArtistCache = Infrastructure.Bootstrapper.ServiceLocator.Instance.ArtistCache;

        _vm = new PlaylistsVm(this, _tracksPage.PlaylistTrackView, string.Empty);
        // Reloads the selected playlist's tracks with the same steps a selection change uses:
        // clear sorting, apply the lock mode, then load. The cast assumes the selected item is a
        // HeliumPlaylist.
        _vm.ForceRefreshTracksAction += async () =>
        {
            var pls = (HeliumPlaylist)Playlists.SelectedItem;
            _tracksPage.ClearSortDescriptions();
            _tracksPage.SetLockMode(pls.IsLocked);
            await _vm.UpdateTracksAsync(pls);
        };
        _smpVm = new SmpVm(this, _tracksPage.PlaylistTrackView);

        // Adapts the shared tracks page for playlists: its own filter control is hidden, the
        // rearrange menu items are shown, and save and cancel are routed to this control's
        // handlers.
        _tracksPage.NoViewChangeEvent = true;
        _tracksPage.FilterControl.Visibility = Visibility.Collapsed;
        _tracksPage.SetPlaylistActions(ExecSavePlaylistChanges, ExecCancelPlaylistChanges);
        _tracksPage.TracksControl.RearrangeItem.Visibility = Visibility.Visible;
        _tracksPage.TracksControl.RearrangeSepItem.Visibility = Visibility.Visible;

        // Switches to regular playlists. _playlistsActive is read by SelectedItem, the filter
        // handlers and the cog menu, so it is set first, and _vm is restored as DataContext.
        PlaylistsButton.Checked += async (_ , _ ) =>
        {
            _playlistsActive = true;
            _tracksPage.IsSmartPlaylistMode = false;
            PlaylistsPanel.Visibility = Visibility.Visible;
            SmartPlaylistsPanel.Visibility = Visibility.Collapsed;
            DataContext = _vm;
            _tracksPage.ToggleBackingPanel(false);
            _tracksPage.ShowFilter();
            await _tracksPage.AdjustFilterForTrackViewsAsync(true);
            GeneralAppHelpers.GetMainWindow.UpdateStatusBar("");
        };

        // When leaving the regular list, the current playlist's changes are queued on _vm before
        // the mode flips. Smart playlists are only populated when SmpVm reports NeedsRefresh, and
        // DataContext switches to _smpVm after that load finishes.
        SmartPlaylistsButton.Checked += async (_ , _ ) =>
        {
            if(_playlistsActive)
                _vm.QueuePlaylistChange();
            
            _playlistsActive = false;
            _tracksPage.IsSmartPlaylistMode = true;
            PlaylistsPanel.Visibility = Visibility.Collapsed;
            SmartPlaylistsPanel.Visibility = Visibility.Visible;
            _tracksPage.HideFilter(false);
            _tracksPage.ToggleBackingPanel(true);

            if(_smpVm.NeedsRefresh)
            {
                await _smpVm.PopulateAsync();
                _vm.UpdateActualView();
            }
            DataContext = _smpVm;
            GeneralAppHelpers.GetMainWindow.UpdateStatusBar("");
        };

        BindShortCuts();

        // Debounce timer for the filter box. Every qualifying keystroke restarts it, so typing
        // "rock" quickly gives a single tick 650 ms after the final "k" rather than one per
        // letter.
        _timer = new DispatcherTimer
        {
            Interval = TimeSpan.FromMilliseconds(650),
        };
        _timer.Tick += OnTimerTick;

        // Lets each view model ask for its list to be redrawn without holding a reference to the
        // control.
        _vm.RefreshPlaylistAction = (() =>
        {
            Playlists.Items.Refresh();
        });

        _smpVm.RefreshPlaylistAction = (() =>
        {
            SmartPlaylists.Items.Refresh();
        });

        _tracksPage.TracksControl.SetTag("PlayLists");
        
        // Starts on _vm, matching the initial _playlistsActive value of true.
        DataContext = _vm;
        RegisterDragAndDrop();
    }

    #region Properties - Bound

    private IEventAggregator EventAggregator { get; }
    private IPlaylistBusiness PlaylistBusiness { get; }
    private IAlbumViewBusiness AlbumViewBusiness { get; }
    private IHeliumTracksCache TracksCache { get; }
    private IHeliumArtistCache ArtistCache { get; }

    #endregion

    #region Subscribe to events

    /// <summary>
    /// The constructor subscribes to nothing, so events reach this page and its tracks page only
    /// after the host calls this method. Handlers returning Task are registered with
    /// SubscribeAsync; void handlers use Subscribe.
    /// </summary>
    public void SubscribeToEvents()
    {
        _tracksPage.SubscribeToEvents();
        EventAggregator.Subscribe<BpmUpdatedEvent>(OnBpmUpdated);
        EventAggregator.SubscribeAsync<PlaylistShuffledEvent>(OnPlaylistShuffled);
        EventAggregator.SubscribeAsync<PlaylistDeletedEvent>(OnPlaylistDeleted);
        EventAggregator.SubscribeAsync<ItemsAddedToPlaylistEvent>(OnItemsAddedToPlaylist);
        EventAggregator.SubscribeAsync<PlaylistCreatedEvent>(OnPlaylistCreated);
        EventAggregator.SubscribeAsync<SmartPlaylistCreatedEvent>(OnSmartPlaylistCreated);
        EventAggregator.SubscribeAsync<PlaylistFolderCreatedEvent>(OnPlaylistFolderCreated);
        EventAggregator.SubscribeAsync<PlaylistCreatedFromMeEvent>(OnPlaylistCreatedFromMe);
        EventAggregator.Subscribe<PlaylistRenamedEvent>(OnPlaylistRenamed);
        EventAggregator.Subscribe<PlaylistFolderRenamedEvent>(OnPlaylistFolderRenamed);
        EventAggregator.SubscribeAsync<PlaylistFolderDeletedEvent>(OnPlaylistFolderDeleted);
        EventAggregator.Subscribe<DropOperationCompletedEvent>(OnDropOperationCompleted);
        EventAggregator.Subscribe<OptionsUpdatedEvent>(OnOptionsUpdated);
        EventAggregator.Subscribe<SongChangedEvent>(OnSongChanged);
        EventAggregator.SubscribeAsync<FilesTaggedEvent>(OnFilesTagged);
        EventAggregator.Subscribe<QuickTagEditorChangedEvent>(OnQuickTagEditorChanged);
        EventAggregator.Subscribe<QuickTagEditorResizedEvent>(OnQuickTagEditorResized);
        EventAggregator.Subscribe<QuickTagEditorTemplateChangedEvent>(OnQuickTagEditorTemplateChanged);
        EventAggregator.SubscribeAsync<PlaylistChangedEvent>(OnPlaylistChanged);
    }

    #endregion

    #region Drag and Drop

    /// <summary>
    /// Wires drag and drop on the regular playlist list. OnDragInit builds the payload, DragOver
    /// records the target and limits effects, and Drop acts on whichever of the two supported cases
    /// applies.
    /// </summary>
    private void RegisterDragAndDrop()
    {
        DragDropManager.AddDragInitializeHandler(Playlists, OnDragInit);

        // Drags carrying a DropHolderHelper, which holds tracks, are left unhandled so the default
        // effect applies. Any other drag, meaning a playlist, may only move onto a folder.
        // Dragging a playlist over another playlist or over empty space gives None.
        // CurrentDraggedOverItem is stored here because the Drop handler reads the target from it.
        DragDropManager.AddDragOverHandler(Playlists, (_, args) =>
        {
            var payLoad = DragDropPayloadManager.GetDataFromObject(args.Data, "DropDetails") as DropIndicationDetails;
            bool draggedCanHoldTracks = payLoad?.CurrentDraggedItem is DropHolderHelper;

            var lbi = Helium.App.Classes.VisualTreeHelpers.FindAncestor<RadListBoxItem>((FrameworkElement)args.OriginalSource);

            if (lbi != null && payLoad != null)
            {
                var overItem = lbi.DataContext;

                payLoad.CurrentDraggedOverItem = overItem;

                if(!draggedCanHoldTracks)
                {
                    if(overItem is HeliumPlaylistFolder)
                    {
                        args.Effects = DragDropEffects.Move;
                        args.Handled = true;
                    }
                    else
                    {
                        args.Effects = DragDropEffects.None;
                        args.Handled = true;
                    }
                }
            }
            else
            {
                if(!draggedCanHoldTracks)
                {
                    args.Effects = DragDropEffects.None;
                    args.Handled = true;
                }
            }
            
        });

        // Tracks dropped on a folder give a null playlist, which AddTracksFromDrag ignores. A
        // playlist dropped on a folder is moved through the business layer, then the list is
        // repopulated and redrawn.
        DragDropManager.AddDropHandler(Playlists, async (_, args) =>
        {
            var payLoad = DragDropPayloadManager.GetDataFromObject(args.Data, "DropDetails") as DropIndicationDetails;

            if (payLoad?.CurrentDraggedItem is DropHolderHelper tracks)
            {
                var playlist = payLoad.CurrentDraggedOverItem as HeliumPlaylist;
                await AddTracksFromDrag(playlist, tracks);
            }
            else
            {
                if(payLoad?.CurrentDraggedOverItem is HeliumPlaylistFolder folder &&
                   payLoad.CurrentDraggedItem is HeliumPlaylist playlist)
                {
                    PlaylistBusiness.MovePlaylistToFolder(playlist.PlaylistId, folder.FolderId);
        
                    await _vm.PopulateAsync();
                    _vm.UpdateActualView();
                }
            }
        });

        DragDropManager.AddDragDropCompletedHandler(Playlists,(_, _ ) =>
        { });
    }

    /// <summary>
    /// Keeps only HeliumTrack items from the dropped set. The ItemsAddedToPlaylistEvent is
    /// published only when the business call reports success, and this page's own
    /// OnItemsAddedToPlaylist handler then repopulates the list.
    /// </summary>
    private async Task AddTracksFromDrag(HeliumPlaylist playlist, DropHolderHelper tracks)
    {
        if(playlist == null) return;

        var list = new List<HeliumTrack>();

        foreach (var item in tracks.Items)
        {
            if (item is HeliumTrack ht)
            {
                list.Add(ht);
            }
        }

        if( await PlaylistBusiness.AddTracksToPlaylistAsync(playlist.PlaylistId, list))
            await EventAggregator.PublishAsync(new ItemsAddedToPlaylistEvent());
    }
    #endregion

    /// <summary>
    /// Input bindings are cleared first, so a second call from OnOptionsUpdated replaces the key
    /// mappings instead of stacking duplicates. Both lists map the same three key commands, each to
    /// its own view model's commands.
    /// </summary>
    private void BindShortCuts()
    {
        //
        // List as control

        Playlists.InputBindings.Clear();

        var keyMap = new Dictionary<AvailableKeyCommands, RelayCommand>
        {
            {AvailableKeyCommands.PlayNow,_vm.PlayCommand},
            {AvailableKeyCommands.QueueNext,_vm.EnqueueNextCommand},
            {AvailableKeyCommands.QueueLast,_vm.EnqueueLastCommand},
        };
        KeyMapper.MapCommandToKeys(Playlists, keyMap);

        //
        // Smart playlists

        SmartPlaylists.InputBindings.Clear();

        keyMap = new Dictionary<AvailableKeyCommands, RelayCommand>
        {
            {AvailableKeyCommands.PlayNow,_smpVm.PlayCommand},
            {AvailableKeyCommands.QueueNext,_smpVm.EnqueueNextCommand},
            {AvailableKeyCommands.QueueLast,_smpVm.EnqueueLastCommand},
        };
        KeyMapper.MapCommandToKeys(SmartPlaylists, keyMap);
    }

    #region IPlaylistPage
    /// <summary>
    /// Puts the tracks page into the presenter on every load. _needsRefresh starts true, so only
    /// the first load populates the list and resets FolderId to 0, the root level. Later loads
    /// reuse the existing data.
    /// </summary>
    private async void PlaylistsPage_OnLoaded(object sender, RoutedEventArgs e)
    {
        await _tracksPage.SetPlaylistModeAsync();
        MainContentPresenter.Content = _tracksPage;

        //
        // Let's do this for faster loading and the Populate method in the _tracksPage would call a Refresh.
        _tracksPage.NoDefaultPopulate = true;

        if(_needsRefresh)
        {
            await _vm.PopulateAsync();
            _vm.FolderId = 0;
            _needsRefresh = false;
            _vm.UpdateActualView();
        }

        GlobalViewStates.ActiveViewType = ViewTypes.Playlists;
        GeneralAppHelpers.GetMainWindow.EnableNavigationButtons(true);

        // With no playlists, the shared grid is emptied so it does not keep showing tracks from
        // another view.
        if (_vm.HasItems == false)
        {
            _tracksPage.UpdateItemSource(null);
        }

        FilterTextBox.Focus();
    }

    /// <summary>
    /// Reads from whichever list the toggle buttons made active.
    /// </summary>
    public object? SelectedItem => _playlistsActive ? Playlists.SelectedItem : SmartPlaylists.SelectedItem;

    /// <summary>
    /// "Open in window" is shown only when a playlist, not a folder, is selected. On right-click,
    /// Shift adds the clicked row to the selection. Otherwise the row becomes the selection only if
    /// it was not already selected, so right-clicking inside a multi-selection keeps it intact.
    /// </summary>
    private void RadContextMenu_OnOpened(object sender, RoutedEventArgs e)
    {
        var plsSelected = SelectedItem is HeliumPlaylist;       
        OpenInWindowMenuItem.Visibility = plsSelected ? Visibility.Visible : Visibility.Collapsed;

        if (RadContextMenuLb.GetClickedElement<RadListBoxItem>() is { } row)
        {
            if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
            {
                Playlists.SelectedItems.Add(row.DataContext);
                return;
            }

            if (!Playlists.SelectedItems.Contains(row.DataContext))
                Playlists.SelectedItem = row.DataContext;
        }
    }

    private void SmpRadContextMenu_OnOpened(object sender, RoutedEventArgs e)
    {
        if (RadContextMenuLbSmp.GetClickedElement<RadListBoxItem>() is { } row)
        {
            if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
            {
                SmartPlaylists.SelectedItems.Add(row.DataContext);
                return;
            }

            if (!SmartPlaylists.SelectedItems.Contains(row.DataContext))
                SmartPlaylists.SelectedItem = row.DataContext;
        }
    }

    /// <summary>
    /// Queues the outgoing playlist's changes before the selection moves. When changes are pending
    /// and manual saving is off, they are saved before the new playlist's tracks are loaded over
    /// the same grid. Selecting a folder or the parent entry empties the grid.
    /// </summary>
    private async void Playlists_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        // Clear early otherwise on large playlists
        // the track view has to wait before it's refresh
        if(!_playlistsActive)
            _vm.ClearTracks();

        _vm.QueuePlaylistChange();
        _vm.SelectedItem = Playlists.SelectedItem;

        switch (Playlists.SelectedItem)
        {
            case HeliumPlaylist pls:
            {
                if (_vm.HasQueuedChanges && !HeliumGlobal.Instance.ManuallySavePlaylistChanges)
                {
                    _vm.SavePlaylistChanges(false);
                }

                _tracksPage.ClearSortDescriptions();
                _tracksPage.SetLockMode(pls.IsLocked);
                await _vm.UpdateTracksAsync(pls);

                if (HeliumGlobal.Instance.AutoSizeColumns)
                    _tracksPage.AutoSizeColumns();

                break;
            }
            case HeliumPlaylistFolder:
            case HeliumPlaylistParentFolder:
                _vm.ClearTracks();
                break;
        }
    }

    
    /// <summary>
    /// Double-click enters a folder by setting FolderId, goes up a level on the parent entry, or
    /// plays a playlist.
    /// </summary>
    private void Playlists_OnPreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
        switch (Playlists.SelectedItem)
        {
            case HeliumPlaylistFolder folder:
            {
                _vm.FolderId = folder.FolderId;
                _vm.ClearTracks();
                break;
            }
            case HeliumPlaylistParentFolder:
            {
                _vm.GoUp();
                _vm.ClearTracks();
                break;
            }
            case HeliumPlaylist:
                _vm.PlayCommand.Execute(null);
                break;
        }
    }

    /// <summary>
    /// The smart list is disabled while UpdateTracks runs, so no other selection can begin a second
    /// load until this one finishes.
    /// </summary>
    private async void SmartPlaylists_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        _smpVm.SelectedSmpItem = SmartPlaylists.SelectedItem;
        switch (SmartPlaylists.SelectedItem)
        {
            case HeliumPlaylist pls:
                SmartPlaylists.IsEnabled = false;
                await _smpVm.UpdateTracks(pls);
                SmartPlaylists.IsEnabled = true;

                if (HeliumGlobal.Instance.AutoSizeColumns)
                    _tracksPage.AutoSizeColumns();

                break;
            case HeliumPlaylistFolder:
            case HeliumPlaylistParentFolder:
                _smpVm.ClearTracks();
                break;
        }
    }

    /// <summary>
    /// Smart playlists only navigate on double-click. There is no play case here.
    /// </summary>
    private void SmartPlaylists_OnPreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
        switch (SmartPlaylists.SelectedItem)
        {
            case HeliumPlaylistFolder folder:
            {
                _smpVm.SmpFolderId = folder.FolderId;
                _smpVm.ClearTracks();
                break;
            }
            case HeliumPlaylistParentFolder:
            {
                _smpVm.GoUp();
                _smpVm.ClearTracks();
                break;
            }
        }
    }
    
    /// <summary>
    /// Most IPlaylistPage members forward to the shared tracks page, which owns the grid and its
    /// selection.
    /// </summary>
    public string SelectedFile => _tracksPage.SelectedFile;
    public async Task<IMFileList> SelectedFilesAsync()
    {
        return await _tracksPage.SelectedFilesAsync();
    }

    public async Task<int> SelectedFilesCountAsync()
    {
        return await _tracksPage.SelectedFilesCountAsync();
    }

    public void SyncSongPositionBar(){}

    public async Task<bool> ViewHasFilesAsync()
    {
        await Task.CompletedTask;
        return _tracksPage.TracksControl.HasItems;
    }

    public async Task SelectAllFilesIfNoneSelectedAsync()
    {
        await _tracksPage.SelectAllFilesIfNoneSelectedAsync();
    }

    public void ToggleMultiselect(){}
    public IEnumerable<INeonTrack> SelectedNeonTracks => _tracksPage.SelectedNeonTracks;
    /// <summary>
    /// These album and artist properties always return empty lists. The async methods below derive
    /// albums and artists from the tracks in view.
    /// </summary>
    public IEnumerable<INeonAlbum> SelectedNeonAlbums => new List<HeliumAlbum>();
    public IEnumerable<INeonArtist> SelectedNeonArtists => new List<HeliumArtist>();

    public INeonAlbum SelectedAlbum { get; }

    public RelayCommand ActiveExecScriptCommand => _tracksPage.ActiveExecScriptCommand;
    public RelayCommand ActiveSetReleaseTypeCommand => _tracksPage.ActiveSetReleaseTypeCommand;
    public IMFileList AllFilesInView => _tracksPage.AllFilesInView;
    public void InvokeSelectColumns()
    {
        _tracksPage.InvokeSelectColumns();
    }

    /// <summary>
    /// Uses every file in the view, not only the selected ones, and looks each up in the tracks
    /// cache, skipping misses. The HashSet removes duplicates: three tracks from album 7 and one
    /// from album 9 give {7, 9}. Any failure in the album lookup returns an empty array.
    /// </summary>
    public async Task<IEnumerable<HeliumAlbum>> SelectedAlbumsAsync()
    {
        var ids = new HashSet<int>();

        foreach(var item in _tracksPage.AllFilesInView.FileList)
        {
            var ht = TracksCache.GetById(item.DatabaseId);

            if (ht != null)
            {
                ids.Add(ht.AlbumId);
            }
        }

        try
        {
            return await AlbumViewBusiness.GetAlbumsFromAlbumids(ids);
        }
        catch
        {
            return Array.Empty<HeliumAlbum>();
        }
    }

    /// <summary>
    /// Walks all files in view the same way. Each artist id is added once, in order of first
    /// appearance, with the artist object taken from the artist cache.
    /// </summary>
    public async Task<IEnumerable<HeliumArtist>> SelectedArtistsAsync()
    {
        var artists = new List<HeliumArtist>();
        var artistIds = new HashSet<int>();

        foreach(var fi in _tracksPage.AllFilesInView.FileList)
        {
            var t = TracksCache.GetById(fi.DatabaseId);

            foreach(var artist in t.Artists)
            {
                if (artistIds.Add(artist.ArtistId))
                {
                    var a = ArtistCache.GetById(artist.ArtistId);
                    artists.Add(a);
                }
            }
        }

        return artists;
    }

    public void ToggleQuickTagEditor(bool change = true)
    {
        // The party-mode unlock must succeed before the quick tag editor can be toggled.
        if (GeneralAppHelpers.UnlockPartymode() == false)
            return;

        _tracksPage.ToggleQuickTagEditor(change);
    }

    public void SetFocusToListView()
    {
        ServiceLocator.Instance.Log.Info("PlaylistPageTrackUserControl: SetFocusToListView");

        _tracksPage.SetFocusToListView();
    }

    public string StatusbarText => _tracksPage.GenericStatusbarText;

    /// <summary>
    /// Queues the current playlist's changes and saves any that are pending, even when manual
    /// saving is on, before the tracks page unloads.
    /// </summary>
    public void UnloadContent()
    {
        _vm.QueuePlaylistChange();

        if(_vm.HasQueuedChanges)
            _vm.SavePlaylistChanges(false);

        _tracksPage.UnloadContent();
    }

    /// <summary>
    /// Updates the default playlist's counter, then redraws the list so the new value is shown.
    /// </summary>
    public void UpdateDefaultPlaylist()
    {
        _vm.UpdateDefaultPlaylistCounter();
        Playlists.Items.Refresh();
    }

    #endregion

    #region Events
    /// <summary>
    /// Delete removes the selected item and F2 renames it, both through _vm commands.
    /// </summary>
    private void Playlists_OnKeyDown(object sender, KeyEventArgs e)
    {
        switch(e.Key)
        {
            case Key.Delete:
                _vm.RemoveItemCommand.Execute(null);
            break;

            case Key.F2:
                _vm.RenameCommand.Execute(null);
            break;
        }
    }

    /// <summary>
    /// Only a selected HeliumPlaylist can be dragged, and folders cancel the drag. The dragged item
    /// is _vm.SelectedItem, not necessarily the element under the pointer. The "DropDetails" entry
    /// is the object DragOver and Drop read and update.
    /// </summary>
    private void OnDragInit(object sender, DragInitializeEventArgs args)
    {
        if (_vm.SelectedItem != null && _vm.SelectedItem is HeliumPlaylist)
        {
            args.AllowedEffects = DragDropEffects.All;

            var payLoad = DragDropPayloadManager.GeneratePayload(null);

            var dc = ((FrameworkElement)args.OriginalSource).DataContext;

            payLoad.SetData("DragData", dc);

            var pld = new DropIndicationDetails
            {
                CurrentDraggedItem = _vm.SelectedItem
            };

            payLoad.SetData("DraggedItem", _vm.SelectedItem);
            payLoad.SetData("DropDetails", pld);

            args.Data = payLoad;

        }else
        {
            args.Cancel = true;
        }
    }
    #endregion

    #region Misc
    public void UndoChanges(){}
    public string SelectedFolder => String.Empty;
    #endregion

    #region Private

    /// <summary>
    /// Queues the latest edits, saves them, then clears the pending flag so the save and cancel
    /// state resets.
    /// </summary>
    private void ExecSavePlaylistChanges()
    {
        _vm.QueuePlaylistChange();
        _vm.SavePlaylistChanges(false);
        _vm.HasQueuedChanges = false;
    }

    /// <summary>
    /// Discards unsaved reordering by reloading the selected playlist's tracks from the view model,
    /// then clears the pending flag. It does nothing when a folder is selected.
    /// </summary>
    private async void ExecCancelPlaylistChanges()
    {
        if (Playlists.SelectedItem is HeliumPlaylist playlist)
        {
            _tracksPage.ClearSortDescriptions();
            _tracksPage.SetLockMode(playlist.IsLocked);
            await _vm.UpdateTracksAsync(playlist);

            if (HeliumGlobal.Instance.AutoSizeColumns)
                _tracksPage.AutoSizeColumns();

            _vm.HasQueuedChanges = false;
        }
    }

    #endregion

    #region Onwards 2024
    private void CogImage_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        var grid = sender as Grid;

        CogOptionsMenu.PlacementTarget = grid;
        CogOptionsMenu.IsOpen = true;
    }

    /// <summary>
    /// The cog menu is rebuilt each time it opens, from the set for the active list. Every item is
    /// routed to RadMenuItem_OnClick.
    /// </summary>
    private void CogOptionsMenu_Opening(object sender, RadRoutedEventArgs e)
    {
        var cm = sender as RadContextMenu;

        if (_playlistsActive)
            MenuBuilder.BuildActionPlsMenu(cm, RadMenuItem_OnClick);
        else
            MenuBuilder.BuildActionSmpMenu(cm, RadMenuItem_OnClick);
    }

    /// <summary>
    /// Each menu item's Tag holds a CogMenuItems value cast to int. The map spans both view models,
    /// because smart-playlist actions live on _smpVm.
    /// </summary>
    private void RadMenuItem_OnClick(object sender, RadRoutedEventArgs e)
    {
        var keyMap = new Dictionary<int, RelayCommand>();
        
        keyMap.Add((int)CogMenuItems.NewPlaylist, _vm.NewPlaylistCommand);
        keyMap.Add((int)CogMenuItems.NewPlaylistFolder, _vm.NewFolderCommand);
        keyMap.Add((int)CogMenuItems.ImportPlaylists, _vm.ImportPlaylistsCommand);
        keyMap.Add((int)CogMenuItems.ExportPlaylists, _vm.ExportPlaylistsCommand);
        keyMap.Add((int)CogMenuItems.NewSmarPlstFolder, _smpVm.NewFolderCommand);
        keyMap.Add((int)CogMenuItems.NewSmartPlaylist, _smpVm.NewSmartPlaylistCommand);
        keyMap.Add((int)CogMenuItems.PullPlaylistFromSpotify, _vm.ImportPlaylistsSpotifyCommand);

        var tag = (int)(sender as RadMenuItem)!.Tag;
        keyMap[tag]?.Execute(null);
    }

    private readonly PlaylistsVm _vm;
    private readonly SmpVm _smpVm;
    private readonly DispatcherTimer _timer;

    /// <summary>
    /// True while the regular playlist list is shown, false for smart playlists.
    /// </summary>
    private bool _playlistsActive = true;

    /// <summary>
    /// Three or more characters restart the debounce timer. Shorter text clears the active view
    /// model's filter at once, but only if one is set. Going from "roc" to "ro" drops the filter
    /// immediately without waiting for a tick.
    /// </summary>
    private void FilterTextBox_TextChanged(object sender, TextChangedEventArgs e)
    {
        if (sender is not TextBox tb)
            return;

        ActiveTextBox = tb;

        if (ActiveTextBox.Text.Length >= 3)
        {
            _timer.Stop();
            _timer.Start();
        }
        else
        {
            if (_playlistsActive)
            {
                if (_vm.FilterString != string.Empty)
                {
                    _vm.FilterString = string.Empty;
                    _vm.RefreshWithFilter();
                }
            }
            else
            {
                if (_smpVm.FilterString != string.Empty)
                {
                    _smpVm.FilterString = string.Empty;
                    _smpVm.RefreshWithFilter();
                }
            }  
        }
    }

    /// <summary>
    /// Set on every text change and read by OnTimerTick, which has no sender text of its own.
    /// </summary>
    private TextBox ActiveTextBox { get; set; }

    #endregion
    
    /// <summary>
    /// A field initializer, so it runs before the constructor body that uses it.
    /// </summary>
    private readonly TracksPageUserControl _tracksPage = new("PlaylistsPage");

    /// <summary>
    /// Stopping first makes each debounce fire once. The filter is reapplied only when the text
    /// differs from the view model's current FilterString.
    /// </summary>
    private void OnTimerTick(object sender, EventArgs e)
    {
        _timer.Stop();

        if (_playlistsActive)
        {
            if (_vm.FilterString != ActiveTextBox.Text)
            {
                _vm.FilterString = ActiveTextBox.Text;
                _vm.RefreshWithFilter();
            }
        }
        else
        {
            if (_smpVm.FilterString != ActiveTextBox.Text)
            {
                _smpVm.FilterString = ActiveTextBox.Text;
                _smpVm.RefreshWithFilter();
            }   
        }
    }

    #region Events Handle
    private void OnBpmUpdated(BpmUpdatedEvent data)
    {
        _tracksPage.UpdateBpmForTrack(data.DetailId);
    }

    /// <summary>
    /// Reloads the selected playlist so the grid shows the new order.
    /// </summary>
    private async Task OnPlaylistShuffled(PlaylistShuffledEvent data)
    {
        var pls = (HeliumPlaylist)Playlists.SelectedItem;
        await _vm.UpdateTracksAsync(pls);
    }

    /// <summary>
    /// Repopulates the playlist list and redraws it after a deletion.
    /// </summary>
    private async Task OnPlaylistDeleted(PlaylistDeletedEvent data)
    {
        await _vm.PopulateAsync();
        _vm.FolderId = _vm.FolderId;
        _vm.UpdateActualView();
    }

    /// <summary>
    /// Repopulates so the affected playlists' contents and counts reflect the added tracks.
    /// </summary>
    private async Task OnItemsAddedToPlaylist(ItemsAddedToPlaylistEvent data)
    {
        await _vm.PopulateAsync();
        _vm.FolderId = _vm.FolderId;
    }

    private async Task OnPlaylistCreated(PlaylistCreatedEvent data)
    {
        await _vm.PopulateAsync();
        _vm.FolderId = _vm.FolderId;
        _vm.UpdateActualView();
    }

    private async Task OnSmartPlaylistCreated(SmartPlaylistCreatedEvent data)
    {
        await _smpVm.PopulateAsync();
    }

    private async Task OnPlaylistFolderCreated(PlaylistFolderCreatedEvent data)
    {
        await _vm.RefreshAfterFolderCreatedAsync();
    }

    /// <summary>
    /// Always repopulates, but redraws only while the regular playlist list is shown.
    /// </summary>
    private async Task OnPlaylistCreatedFromMe(PlaylistCreatedFromMeEvent data)
    {
        await _vm.PopulateAsync();

        if (PlaylistsButton.IsChecked.GetValueOrDefault())
        {
            _vm.UpdateActualView();
        }
    }

    private void OnPlaylistRenamed(PlaylistRenamedEvent data)
    {
        _vm.UpdatePlaylistsAfterPlaylistRename(data.PlaylistId, data.Name);
    }

    private void OnPlaylistFolderRenamed(PlaylistFolderRenamedEvent data)
    {
        _vm.UpdateFoldersAfterFolderRename(data.PlaylistFolderId, data.Name);
    }

    private async Task OnPlaylistFolderDeleted(PlaylistFolderDeletedEvent data)
    {
        await _vm.RefreshFoldersAfterFolderDeleteAsync();
    }

    /// <summary>
    /// The tracks page is marked dirty and rebound only while the playlists view is the active
    /// view.
    /// </summary>
    private void OnDropOperationCompleted(DropOperationCompletedEvent data)
    {
        if (GlobalViewStates.ActiveViewType == ViewTypes.Playlists)
        {
            _tracksPage.SetIsDirty();
            _tracksPage.Rebind(true,true);
        }
    }   

    /// <summary>
    /// Options can change key assignments, so the shortcuts are rebound along with the tracks page
    /// options.
    /// </summary>
    private void OnOptionsUpdated(OptionsUpdatedEvent data)
    {
        _tracksPage.UpdateOptions();
        BindShortCuts();
    }   

    private void OnSongChanged(SongChangedEvent data)
    {
        _tracksPage.TracksControl.RefreshGridViewItems();
    }

    /// <summary>
    /// Cleared by the first load, so the list populates only once through PlaylistsPage_OnLoaded.
    /// </summary>
    private bool _needsRefresh = true;
    
    /// <summary>
    /// Acts only while the playlists view is active, and runs on the UI dispatcher. With a playlist
    /// selected, its tracks are reloaded and the filter reapplied. The items are refreshed even
    /// when nothing is selected.
    /// </summary>
    private async Task OnFilesTagged(FilesTaggedEvent data)
    {
        if(GlobalViewStates.ActiveViewType == ViewTypes.Playlists)
        {
            await GeneralAppHelpers.CurrentDispatcher.Invoke(async () =>
            {
                var pls = Playlists.SelectedItem as HeliumPlaylist;

                if(pls != null)
                {
                    await _vm.UpdateTracksAsync(pls);
                    await _tracksPage.RefreshWithFilterAsync();
                }

                _tracksPage.RefreshItems();
            });
        }
    }

    /// <summary>
    /// When another view is active, calls ToggleQuickTagEditor with change set to false.
    /// </summary>
    private void OnQuickTagEditorChanged(QuickTagEditorChangedEvent data)
    {
        if(GlobalViewStates.ActiveViewType != ViewTypes.Playlists)
        {
            ToggleQuickTagEditor(false);
        }
    }

    /// <summary>
    /// When another view is active, the quick tag column takes its width from the MyComputerQtWidth
    /// setting.
    /// </summary>
    private void OnQuickTagEditorResized(QuickTagEditorResizedEvent data)
    {
        if(GlobalViewStates.ActiveViewType != ViewTypes.Playlists)
            _tracksPage.QtColumnDef.Width = new GridLength(HeliumGlobal.Instance.MyComputerQtWidth);
    }

    private void OnQuickTagEditorTemplateChanged(QuickTagEditorTemplateChangedEvent data)
    {
        _tracksPage.QuickTagUserControl.Populate();
    }

    /// <summary>
    /// Updates the view model's copy of the playlist first, so the lookup below finds fresh data. A
    /// true Value reloads tracks only when the changed playlist is selected, then clears the
    /// pending flag and redraws whatever was selected. A false Value only redraws, and only when
    /// the changed playlist is the selected one.
    /// </summary>
    private async Task OnPlaylistChanged(PlaylistChangedEvent data)
    {
        await _vm.UpdatePlaylistAsync(data.PlaylistId);

        // Pass on the 'false' values, so we can refresh the view.
        
        var selected = SelectedItem;
        
        if(data.Value)
        {
            if( selected is HeliumPlaylist pls && pls.PlaylistId == data.PlaylistId)
            {
                var selPls = _vm.Playlists.FirstOrDefault(x => x.PlaylistId == data.PlaylistId);

                if (selPls != null)
                {
                    _tracksPage.ClearSortDescriptions();
                    _tracksPage.SetLockMode(selPls.IsLocked);
                    await _vm.UpdateTracksAsync(selPls);
                }
            }

            _vm.HasQueuedChanges = false;
            Playlists.Items.Refresh();
            GeneralAppHelpers.GetMainWindow.UpdateStatusBar("");
        }
        else
        {
            if(selected != null)
            {
                if (selected is HeliumPlaylist pls && pls.PlaylistId == data.PlaylistId)
                {
                    Playlists.Items.Refresh();
                    GeneralAppHelpers.GetMainWindow.UpdateStatusBar("");
                }
            }
        }
    }
    #endregion
}
