/*
 * Hosts a navigation tree of music nodes beside a content area that shows either an embedded
 * tracks page or an embedded file-system browser, and keeps the two in step. Selecting a node
 * saves the old node's tracklist scroll offset, swaps the embedded control by node type, then
 * either hands the node's path to the file-system control or has the view model load the node's
 * tracks and pushes them into the tracks page. Navigation requests are '|'-separated paths of node
 * titles, built from tracks, albums, artists, labels or file paths, and are walked level by level,
 * loading children where needed, before the matching tree item is selected. Handlers registered by
 * SubscribeToEvents refresh the view model or the tracks page when library data changes, and the
 * playlist handlers set a one-shot flag that makes the view model's next reselect callback return
 * early. Loading restores a pending browse target or the last saved path, and unloading saves that
 * path and the scroll offsets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Interfaces.Models;
using Helium.Abstractions.Types;
using Helium.App.Classes;
using Helium.App.Dialogs;
using Helium.App.Features.DeviceSync;
using Helium.App.Features.Options.MusicExporer;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Commands;
using Helium.App.Infrastructure.Events;
using Helium.App.Infrastructure.Interfaces;
using Helium.App.Models;
using Helium.App.Models.Classes;
using Helium.App.Models.Helpers;
using Helium.App.Models.Types;
using Helium.App.Types;
using Helium.App.ViewModels;
using Helium.Business;
using Helium.Business.Interfaces;
using Helium.Core.Utils;
using Telerik.Windows;
using Telerik.Windows.Controls;
using Helium.Models;


namespace Helium.App.UserControls.Views;

public partial class NewMusicExplorerUserControl : HelpBaseUserControl, IActiveView, IStatusbar, IContentUnloader, IEventAwareControl
{
    /// <summary>
    /// Set by the first Loaded event, so the filter file load and _vm.Populate run once; WPF can
    /// raise Loaded again when the control is re-added to the visual tree, and those later loads
    /// only rebind the tree and restore the selection.
    /// </summary>
    private bool _isLoaded;
    /// <summary>
    /// Pending navigation request stored by SetLoadArgs and consumed by RestoreNodeByArgument on
    /// the next load. Only _loadArgs is reset to Undefined after use; the album, artist and label
    /// references stay set.
    /// </summary>
    private MusicExplorerArgs _loadArgs;
    private HeliumAlbum _loadAlbum;
    private HeliumArtist _loadArtist;
    private HeliumLabel _loadLabel;

    /// <summary>
    /// Both content controls are created once and swapped in and out of TracklistContentPresenter
    /// by EmbedTracklistControl, so each keeps its own state while the other is shown.
    /// </summary>
    private readonly TracksPageUserControl _tracksPage = new TracksPageUserControl("MusicExplorerPage");
    private readonly MyComputerUserControl _myComputerUserControl = new MyComputerUserControl();
    private readonly NewMEViewModel _vm = new NewMEViewModel();
    /// <summary>
    /// Tracklist scroll offsets keyed by a node's full path as returned by NodeHelper.FullPath.
    /// Entries are written when the selection moves away from a node and on unload, and are read to
    /// prime the scroll restore when that node is shown again. They are held only in this instance.
    /// </summary>
    private readonly Dictionary<string, double> _nodeScrollOffsets = new Dictionary<string, double>();

    /// <summary>
    /// Reports the tracks page's current view mode; RestoreNodeByArgument compares it with
    /// TrackViewModes.Albums to choose how to rebuild the tracklist after a load.
    /// </summary>
    public TrackViewModes TrackViewMode => _tracksPage.TrackViewMode;

    /// <summary>
    /// Each of these service properties resolves from the service locator on every access instead
    /// of caching the result.
    /// </summary>
    private static IPlaylistBusiness PlaylistBusiness => ServiceLocator.Instance.PlaylistBusiness;

    private static IEventAggregator EventAggregator => ServiceLocator.Instance.EventAggregator;

    private static IImLog Log => ServiceLocator.Instance.Log;

    private static IFromGenerator FromGenerator => ServiceLocator.Instance.Resolve<IFromGenerator>();

    private static IConnectionProps ConnectionProps => ServiceLocator.Instance.Resolve<IConnectionProps>();

    /// <summary>
    /// File-system path to open on the next Loaded. RestoreNodeByArgument checks it before any load
    /// args, strips its trailing backslash, browses to it under Library, and then empties it.
    /// </summary>
    public string BrowseToPath { get; set; }

    /// <summary>
    /// One-shot flag. The playlist event handlers set it from CanAvoidRefresh before they refresh,
    /// and the next ReselectPath call resets it to false and returns without clearing the tracklist
    /// or reselecting a node.
    /// </summary>
    private bool AvoidRefresh { get; set; }

    public NewMusicExplorerUserControl()
    {
        InitializeComponent();
        // The tree items' menu is their style's; its handlers are joined here, since the compiled XAML joins
        // handlers on an object inside a style to the wrong element.
        var nodeMenu = (RadContextMenu)MusicExplorer.ItemContainerStyle.Setters.OfType<Setter>()
            .First(setter => setter.Property == RadContextMenu.ContextMenuProperty).Value;
        nodeMenu.Opened += NodeContextMenu_Opened;
        nodeMenu.Opening += RadContextMenu_OnOpening;
        var melsbWidth = HeliumGlobal.Instance.MusicExplorerLeftSidebarWidth;
        // A stored sidebar width below 10 counts as unset and is replaced by 224, so the sidebar
        // never starts collapsed. For example, a stored 0 becomes 224 and a stored 180 is kept.
        // TracklistFrame_OnSizeChanged writes the value back.
        if (melsbWidth < 10)
        {
            melsbWidth = 224;
        }
        MELSB.Width = new GridLength(melsbWidth);

        // The view model only raises these folder actions. The work happens here because each
        // action reads the tree control's current SelectedItem rather than taking the node as a
        // parameter.
        _vm.RenameFolderAction += async () =>
        {
            await PerformRenameFolder();
        };

        _vm.CopyFolderAction += () =>
        {
            PerformCopyFolder();
        };

        _vm.DeleteFolderAction += async () =>
        {
            await PerformDeleteFolder();
        };

        // Configures the embedded controls for hosting in this view. The tag "ME" set on the
        // tracks control is the value OnDropOperationCompleted compares with
        // DropOperationCompletedEvent.Tag to decide whether a drop belongs to this view.
        _myComputerUserControl.HideControlsForMusicExplorer();
        _tracksPage.NoViewChangeEvent = true;
        _tracksPage.TracksControl.SetTag("ME");
        _tracksPage.FilterControl.Visibility = System.Windows.Visibility.Collapsed;

        // The view model calls ReselectPathAction with a path and two fallback paths; ReselectPath
        // tries them in that order.
        _vm.ReselectPathAction += ReselectPath;
        DataContext = _vm;

        
        FilterControl.HorisontalFilterView = HorisontalFilterView.MusicExplorer;
        // The filter control reports apply and reset through these callbacks, and both callbacks
        // end in a hard refresh of the tree.
        FilterControl.ApplyFilterAction += async (filter) =>
        {
            await PerformApplyFilter(filter);
        };
        FilterControl.ResetFilterAction += async () =>
        {
            await PerformResetFilter();
        };
        // The saved filter is loaded here and again on the first Loaded event, so the control
        // holds the file's state both before and after it is shown.
        FilterControl.LoadFilter(TalrofenHelpers.MusicExplorerFilterFile);

        // Filter panel visibility follows the global ShowAdvancedFilters setting.
        // AdvancedFilterToggledEvent and OptionsUpdatedEvent re-evaluate it later.
        HideShowFilter();
        BindShortCuts();
    }

    /// <summary>
    /// Saves the filter to its file, clears the global UseMeFilter flag and hard-refreshes the
    /// tree. Unlike PerformApplyFilter, it leaves ActiveMeFilter and the NodeFilter expressions as
    /// they are; only the flag changes.
    /// </summary>
    private async Task PerformResetFilter()
    {
        FilterControl.SaveFilter(TalrofenHelpers.MusicExplorerFilterFile);
        HeliumGlobal.Instance.UseMeFilter = false;
        await _vm.RefreshAsync(true);
    }

    /// <summary>
    /// Saves the filter, then records the expression in two places: globally (UseMeFilter and
    /// ActiveMeFilter) and in NodeFilter together with the volume ids selected in the filter
    /// control. All values are set before the hard refresh runs.
    /// </summary>
    private async Task PerformApplyFilter(string filter)
    {
        FilterControl.SaveFilter(TalrofenHelpers.MusicExplorerFilterFile);
        HeliumGlobal.Instance.UseMeFilter = true;
        HeliumGlobal.Instance.ActiveMeFilter = filter;
        NodeFilter.MusicExplorerFilterExpr = filter;
        NodeFilter.MusicExplorerVolumeFilterExpr = FilterControl.SelectedVolumeIds;
        await _vm.RefreshAsync(true);
    }

    /// <summary>
    /// Like every folder action here, this first calls UnlockPartymode and does nothing if it
    /// returns false. Only Folder nodes are removed, and the tree is soft-refreshed only when
    /// RemoveFolder reports success.
    /// </summary>
    private async Task PerformDeleteFolder()
    {
        if (!GeneralAppHelpers.UnlockPartymode())
        {
            return;
        }
        var node = (MusicExplorerNodeItem)MusicExplorer.SelectedItem;
        if (node != null && node.NodeType == NodeType.Folder)
        {
            if (await GeneralAppHelpers.RemoveFolder(node.Path, false))
            {
                await _vm.RefreshAsync(false);
            }
        }
    }

    /// <summary>
    /// Copies the selected Folder node's directory. No tree refresh follows, unlike the delete and
    /// rename actions.
    /// </summary>
    private void PerformCopyFolder()
    {
        if (!GeneralAppHelpers.UnlockPartymode())
        {
            return;
        }
        var node = (MusicExplorerNodeItem)MusicExplorer.SelectedItem;
        if (node != null && node.NodeType == NodeType.Folder)
        {
            GeneralToolHelpers.CopyFolder(node.Path);
        }
    }

    /// <summary>
    /// Renames whatever the selected node stands for: a folder on disk, an artist or album by title
    /// and id, or a playlist. Other node types fall through the switch and nothing happens.
    /// </summary>
    private async Task PerformRenameFolder()
    {
        if (!GeneralAppHelpers.UnlockPartymode())
        {
            return;
        }
        var node = (MusicExplorerNodeItem)MusicExplorer.SelectedItem;
        if (node == null)
        {
            return;
        }
        string currentPath;
        switch (node.NodeType)
        {
            case NodeType.Folder:
                if (await GeneralAppHelpers.RenameFolderAsync(node.Path))
                {
                    await _vm.RefreshAsync(false);
                }
                break;
            case NodeType.Artist:
                if (await GeneralAppHelpers.RenameArtist(node.Title, node.Id))
                {
                    // The renamed node's path is read from _vm.SelectedItem before the refresh.
                    // Everything after its last '|' is then replaced by the new name, for example
                    // 'Artists|A|Abba' renamed to 'ABBA' becomes 'Artists|A|ABBA'. With no '|',
                    // LastIndexOf gives -1, so the whole path becomes just the new name. The
                    // first-letter level is kept as it was.
                    currentPath = NodeHelper.FullPath(_vm.SelectedItem);
                    await _vm.RefreshAsync(false);
                    currentPath = currentPath.Substring(0, currentPath.LastIndexOf("|", StringComparison.CurrentCultureIgnoreCase) + 1);
                    currentPath += GeneralAppHelpers.NewArtistName;
                    // BrowseToNode selects only a tree item that already exists for that path; if
                    // none matches, the selection stays wherever the refresh left it.
                    BrowseToNode(currentPath);
                }
                break;
            case NodeType.Album:
                if (await GeneralAppHelpers.RenameAlbum(node.Title, node.Id))
                {
                    currentPath = NodeHelper.FullPath(_vm.SelectedItem);
                    await _vm.RefreshAsync(false);
                    currentPath = currentPath.Substring(0, currentPath.LastIndexOf("|", StringComparison.CurrentCultureIgnoreCase) + 1);
                    currentPath += GeneralAppHelpers.NewAlbumName;
                    BrowseToNode(currentPath);
                }
                break;
            case NodeType.PLSItem:
                // No refresh follows a playlist rename here; the tree updates through
                // OnPlaylistRenamed if a PlaylistRenamedEvent is published.
                await GeneralAppHelpers.RenamePlaylistAsync(await PlaylistBusiness.GetPlaylistByIdAsync(node.Id));
                break;
        }
    }

    /// <summary>
    /// Tries path, then prev, then next, and stops at the first one that InternalRestorePath
    /// restores exactly. A partial restore, where a parent ends up selected, counts as a miss, so
    /// the next candidate is tried and may replace that selection. If none matches exactly,
    /// whatever the last attempt selected stays selected.
    /// </summary>
    private void ReselectPath(string path, string prev, string next)
    {
        if (AvoidRefresh)
        {
            AvoidRefresh = false;
            return;
        }
        // The tracklist is emptied before reselecting, so a candidate that selects nothing new
        // leaves an empty list rather than the tracks of a node that may no longer exist.
        ClearTracklist();
        if (!InternalRestorePath(path) && !InternalRestorePath(prev))
        {
            InternalRestorePath(next);
        }
    }

    private void BindShortCuts()
    {
        // Clears the input bindings on this control itself, then has the view model attach its
        // shortcuts to the tree control.
        InputBindings.Clear();
        _vm.BindShortcuts(MusicExplorer);
    }

    /// <summary>
    /// Puts the tracks page into explorer mode and preloads the playlist, folder and web radio data
    /// held by NodeBuilder. The playlist and web radio event handlers below reread the same data
    /// when it changes.
    /// </summary>
    public async Task DefaultInit()
    {
        await _tracksPage.SetMusicExplorerModeAsync();
        await NodeBuilder.ReadPlaylistsAndFoldersAsync();
        await NodeBuilder.ReadWebRadioChannelsAsync();
    }

    /// <summary>
    /// Registers each handler below with the shared aggregator: SubscribeAsync for Task-returning
    /// handlers and Subscribe for synchronous ones. The tracks page's own subscriptions are added
    /// last.
    /// </summary>
    public void SubscribeToEvents()
    {
        EventAggregator.SubscribeAsync<WebRadioChannelCreatedEvent>(OnWebRadioChannelCreated);
        EventAggregator.SubscribeAsync<WebRadioChannelUpdatedEvent>(OnWebRadioChannelUpdated);
        EventAggregator.SubscribeAsync<WebRadioChannelRemovedEvent>(OnWebRadioChannelRemoved);
        EventAggregator.SubscribeAsync<AlbumFavouriteChangedSoftEvent>(OnAlbumFavouriteChangedSoft);
        EventAggregator.Subscribe<BpmUpdatedEvent>(OnBpmUpdate);
        EventAggregator.Subscribe<AdvancedFilterToggledEvent>(OnAdvancedFilterToggled);
        EventAggregator.SubscribeAsync<TracksMovedEvent>(OnTracksMoved);
        EventAggregator.SubscribeAsync<PlaylistDeletedEvent>(OnPlaylistDeleted);
        EventAggregator.SubscribeAsync<PlaylistCreatedEvent>(OnPlaylistCreated);
        EventAggregator.SubscribeAsync<OpenMusicExplorerPathEvent>(OnOpenMusicExplorerPath);
        EventAggregator.SubscribeAsync<ActionExecutedEvent>(OnActionExecuted);
        EventAggregator.Subscribe<RatingChangedEvent>(OnRatingChanged);
        EventAggregator.SubscribeAsync<DatabaseUpdatedEvent>(OnDatabaseUpdated);
        EventAggregator.Subscribe<MusicExplorerNodesChangedEvent>(OnMusicExplorerNodesChanged);
        EventAggregator.SubscribeAsync<PlaylistFolderCreatedEvent>(OnPlaylistFolderCreated);
        EventAggregator.SubscribeAsync<PlaylistRenamedEvent>(OnPlaylistRenamed);
        EventAggregator.SubscribeAsync<PlaylistFolderRenamedEvent>(OnPlaylistFolderRenamed);
        EventAggregator.SubscribeAsync<PlaylistFolderDeletedEvent>(OnPlaylistFolderDeleted);
        EventAggregator.Subscribe<DropOperationCompletedEvent>(OnDropOperationCompleted);
        EventAggregator.Subscribe<OptionsUpdatedEvent>(OnOptionsUpdated);
        EventAggregator.SubscribeAsync<ColVolUpdatedEvent>(OnColVolUpdated);
        EventAggregator.SubscribeAsync<ArtistFavouriteChangedSoftEvent>(OnArtistFavouriteChangedSoft);
        EventAggregator.SubscribeAsync<AlbumDeletedEvent>(OnAlbumDeleted);
        EventAggregator.SubscribeAsync<AlbumsDeletedEvent>(OnAlbumsDeleted);
        EventAggregator.Subscribe<FileUpdatedEvent>(OnFileUpdated);
        EventAggregator.Subscribe<RedrawAlbumViewEvent>(OnRedrawAlbumView);
        EventAggregator.SubscribeAsync<FilesTaggedEvent>(OnFilesTagged);
        EventAggregator.Subscribe<AlbumCollectionChangedEvent>(OnAlbumCollectionChanged);
        EventAggregator.Subscribe<AlbumCollectionChangedUpdatedIdOnlyEvent>(OnAlbumCollectionChangedUpdatedIdOnly);
        EventAggregator.SubscribeAsync<FilesAddedEvent>(OnFilesAdded);
        EventAggregator.Subscribe<AlbumCollectionsChangedEvent>(OnAlbumCollectionsChanged);
        EventAggregator.SubscribeAsync<FilesRenamedEvent>(OnFilesRenamed);
        EventAggregator.SubscribeAsync<ArtistNameChangedEvent>(OnArtistNameChanged);
        EventAggregator.SubscribeAsync<AlbumNameChangedEvent>(OnAlbumNameChanged);
        EventAggregator.SubscribeAsync<TracksRemovedEvent>(OnTracksRemoved);
        EventAggregator.Subscribe<QuickTagEditorChangedEvent>(OnQuickTagEditorChanged);
        EventAggregator.Subscribe<QuickTagEditorResizedEvent>(OnQuickTagEditorResized);
        EventAggregator.Subscribe<QuickTagEditorTemplateChangedEvent>(OnQuickTagEditorTemplateChanged);
        _tracksPage.SubscribeToEvents();
    }

    /// <summary>
    /// Soft-refreshes the tree through the view model, then refreshes the tracks page's items.
    /// OnActionExecuted uses this method.
    /// </summary>
    public async Task Refresh()
    {
        await _vm.RefreshAsync(false);
        _tracksPage.RefreshItems();
    }

    /// <summary>
    /// Passes the hard rebind to the tracks page; saveSorting is forwarded unchanged.
    /// </summary>
    public void RebindHard(bool saveSorting = false)
    {
        _tracksPage.RebindHard(saveSorting);
    }

    /// <summary>
    /// Walks up from path toward the root, dropping one '|' segment per miss through GetParentPath,
    /// and selects the first tree item found. It returns true only when path itself matched. For
    /// example, if 'Artists|A|Abba' is missing but 'Artists|A' exists, 'Artists|A' is selected and
    /// the result is false. A null or empty path selects nothing and returns true.
    /// </summary>
    private bool InternalRestorePath(string path)
    {
        var fullRestore = true;
        // fullRestore is read after InvokeOnUiThread returns, so the result reflects the walk only
        // if that call runs the delegate before returning.
        GeneralAppHelpers.InvokeOnUiThread(() =>
        {
            while (!string.IsNullOrEmpty(path))
            {
                var treeItem = MusicExplorer.GetItemByPath(path);
                if (treeItem != null)
                {
                    treeItem.IsSelected = true;
                    MusicExplorer.BringPathIntoView(path);
                    return;
                }
                path = GeneralAppHelpers.GetParentPath(path, "|");
                fullRestore = false;
            }
        });
        return fullRestore;
    }

    /// <summary>
    /// Shows or collapses the filter panel and its splitter together, so the splitter never shows
    /// without the panel.
    /// </summary>
    private void HideShowFilter()
    {
        if (HeliumGlobal.Instance.ShowAdvancedFilters)
        {
            FilterPanel.Visibility = Visibility.Visible;
            FilterSplitter.Visibility = Visibility.Visible;
            return;
        }
        FilterPanel.Visibility = Visibility.Collapsed;
        FilterSplitter.Visibility = Visibility.Collapsed;
    }

    /// <summary>
    /// Stores the selected node's full path for RestoreLastNodeAsync and lets the view model save
    /// its own state. Unlike UnloadContent, it does not record a scroll offset.
    /// </summary>
    public void SaveState()
    {
        HeliumGlobal.Instance.LastMusicExplorerPath = NodeHelper.FullPath(_vm.SelectedItem);
        _vm.SaveState();
    }

    /// <summary>
    /// Handles the tree's load-on-demand request when a node expands. Handled is set before the
    /// first await because an async void handler returns to the routing system at that await, and a
    /// later assignment would come too late to count.
    /// </summary>
    private async void MusicExplorer_OnLoadOnDemand(object sender, RadRoutedEventArgs e)
    {
        e.Handled = true;
        if (e.OriginalSource is not RadTreeViewItem expandedItem)
        {
            return;
        }
        if (expandedItem.Item is not MusicExplorerNodeItem node)
        {
            return;
        }
        // My Computer special folders never load children through this path; only their expander's
        // load-on-demand is switched off.
        if (node.NodeType == NodeType.MyComputerSpecialFolder)
        {
            expandedItem.IsLoadOnDemandEnabled = false;
            return;
        }
        // Children are loaded only when the list is null. Afterwards load-on-demand is switched
        // off, so further expansions use the loaded list. A node that already has a non-empty list
        // keeps load-on-demand enabled.
        if (node.Children == null)
        {
            await node.ReloadChildrenAsync(CancellationToken.None);
            expandedItem.IsLoadOnDemandEnabled = false;
            return;
        }
        if (!node.HasChildren)
        {
            expandedItem.IsLoadOnDemandEnabled = false;
        }
    }

    /// <summary>
    /// Stores a navigation request for the next load. RestoreNodeByArgument uses it only when
    /// BrowseToPath is empty, and it checks album, then artist, then label.
    /// </summary>
    public void SetLoadArgs(MusicExplorerArgs args, HeliumAlbum album, HeliumArtist artist, HeliumLabel label)
    {
        _loadArgs = args;
        _loadAlbum = album;
        _loadArtist = artist;
        _loadLabel = label;
    }

    /// <summary>
    /// Every load marks this as the active view, puts the tracks page back as content, rebinds the
    /// tree to the view model's items, copies the saved volume filter into NodeFilter and restores
    /// a node. A queued refresh runs only after that restore.
    /// </summary>
    private async void NewMusicExplorerUserControl_OnLoaded(object sender, RoutedEventArgs e)
    {
        if (!_isLoaded)
        {
            FilterControl.LoadFilter(TalrofenHelpers.MusicExplorerFilterFile);
            _isLoaded = true;
            _vm.Populate();
        }
        GlobalViewStates.ActiveViewType = ViewTypes.MusicExplorer;
        // The tracks page is placed back on every load even if a My Computer node was shown last;
        // selecting such a node again swaps in the file-system control through
        // EmbedTracklistControl.
        TracklistContentPresenter.Content = _tracksPage;
        MusicExplorer.ItemsSource = _vm.Items;
        NodeFilter.MusicExplorerVolumeFilterExpr = HeliumGlobal.Instance.MusicExplorerVolumeFilter;
        await RestoreNodeByArgument();
        if (HeliumGlobal.Instance.HasQueuedMeRefresh)
        {
            // The queued flag is cleared before the refresh is awaited, so a request queued while
            // that refresh runs stays set for the next load.
            HeliumGlobal.Instance.HasQueuedMeRefresh = false;
            await _vm.RefreshAsync(false);
        }
        MusicExplorer.Focus();
    }

    /// <summary>
    /// Chooses one restore source in a fixed order: BrowseToPath, then load args with an album,
    /// with an artist, or with a label. If none applies, the last saved explorer path is restored.
    /// Each consumed argument is reset so the next load does not repeat it.
    /// </summary>
    private async Task RestoreNodeByArgument()
    {
        if (!string.IsNullOrEmpty(BrowseToPath))
        {
            // A path such as 'D:\Music\' is passed on as 'D:\Music'; otherwise ExpandLibraryAsync
            // would produce a trailing empty segment.
            var path = FileSystemHelper.ExcludeTrailingBackslash(BrowseToPath);
            await ExpandLibraryAsync(path);
            BrowseToPath = string.Empty;
        }
        else if (_loadArgs != MusicExplorerArgs.Undefined && _loadAlbum != null)
        {
            await NavigateToNode(_loadArgs, _loadAlbum);
            _loadArgs = MusicExplorerArgs.Undefined;
        }
        else if (_loadArgs != MusicExplorerArgs.Undefined && _loadArtist != null)
        {
            await NavigateToNode(_loadArgs, _loadArtist);
            _loadArgs = MusicExplorerArgs.Undefined;
        }
        else if (_loadArgs != MusicExplorerArgs.Undefined && _loadLabel != null)
        {
            await NavigateToNode(_loadArgs, _loadLabel);
            _loadArgs = MusicExplorerArgs.Undefined;
        }
        else if (_loadArgs == MusicExplorerArgs.Series && _loadAlbum != null)
        {
            await NavigateToNode(_loadArgs, _loadAlbum);
            _loadArgs = MusicExplorerArgs.Undefined;
        }
        else
        {
            await RestoreLastNodeAsync();
            var lastPath = HeliumGlobal.Instance.LastMusicExplorerPath;
            // The offset is primed before any selection handling reloads the list, so the saved
            // position for the last path is ready when tracks arrive. Offsets of 0 or less are not
            // primed.
            if (!string.IsNullOrEmpty(lastPath) && _nodeScrollOffsets.TryGetValue(lastPath, out var offset) && offset > 0d)
            {
                _tracksPage.TracksControl.PrimeScrollRestore(offset);
            }
            // In Albums mode the tracks are loaded directly for the tree's current selection, and
            // the view model's selection is synced to it first.
            if (_tracksPage.TrackViewMode == TrackViewModes.Albums)
            {
                var selectedNode = (MusicExplorerNodeItem)MusicExplorer.SelectedItem;
                if (selectedNode != null)
                {
                    _vm.SelectedItem = selectedNode;
                    await _vm.UpdateTrackListAsync(selectedNode);
                    _tracksPage.UpdateItemSource(_vm.Tracks);
                }
            }
            else
            {
                // When the tree already selects the view model's node, selecting it again raises
                // no SelectionChanged, so the selection pipeline is run directly. Otherwise only
                // the tracklist sorting is restored.
                if (MusicExplorer.SelectedItem is MusicExplorerNodeItem selectedNode && _vm.SelectedItem == selectedNode)
                {
                    await InternalOnSelectionChangedAsync();
                }
                else
                {
                    _tracksPage.TracksControl.RestoreSorting();
                }
            }
        }
    }

    /// <summary>
    /// Rebuilds the tracks page for the view model's selected node. It embeds the right control,
    /// loads the node's tracks, sets the list type (Playlist for a playlist item, otherwise Tracks)
    /// with the matching playlist object or null, then sets the items. Web radio roots switch the
    /// page to web radio mode; other nodes restore track mode and rebind.
    /// </summary>
    private async Task InternalOnSelectionChangedAsync()
    {
        var item = _vm.SelectedItem;
        if (item == null)
        {
            return;
        }
        EmbedTracklistControl(item.NodeType);
        await _vm.UpdateTrackListAsync(item);
        // Only PLSItem nodes count as playlists here; playlist folders and the playlist root load
        // as ordinary track lists with no selected playlist.
        _tracksPage.TracklistType = item.NodeType == NodeType.PLSItem ? TracklistType.Playlist : TracklistType.Tracks;
        if (_tracksPage.TracklistType == TracklistType.Playlist)
        {
            var playlist = await PlaylistBusiness.GetPlaylistByIdAsync(item.Id);
            _tracksPage.SetSelectedPlaylist(playlist);
        }
        else
        {
            _tracksPage.SetSelectedPlaylist(null);
        }
        _tracksPage.UpdateItemSource(_vm.Tracks);
        if (item.NodeType == NodeType.WRRoot)
        {
            _tracksPage.SetWebradioMode();
        }
        else
        {
            _tracksPage.RestoreTrackMode();
            _tracksPage.Rebind(true, true);
        }
        // The scroll offset is primed after the items and rebind are set, and the status bar text
        // is cleared at the end.
        RestoreNodeScrollOffset(item);
        GeneralAppHelpers.GetMainWindow?.UpdateStatusBar("");
    }

    /// <summary>
    /// Primes the tracklist to scroll back to the stored offset for this node's path. A missing
    /// entry, or an offset of 0 or less, means the node is shown from the top without priming.
    /// </summary>
    private void RestoreNodeScrollOffset(MusicExplorerNodeItem item)
    {
        var path = NodeHelper.FullPath(item);
        if (string.IsNullOrEmpty(path))
        {
            return;
        }
        if (!_nodeScrollOffsets.TryGetValue(path, out var offset) || offset <= 0d)
        {
            return;
        }
        _tracksPage.TracksControl.PrimeScrollRestore(offset);
    }

    /// <summary>
    /// Menu tag 51 uses this method. It works like a selection, but My Computer drives, folders and
    /// special folders get PathChangedRecurseAsync. Other node types only update the view model's
    /// selection and the embedded control.
    /// </summary>
    private async Task MusicExplorerScanRecurse()
    {
        if (MusicExplorer.SelectedItem is not MusicExplorerNodeItem node)
        {
            return;
        }
        _vm.SelectedItem = node;
        EmbedTracklistControl(node.NodeType);
        switch (node.NodeType)
        {
            case NodeType.MyComputerDrive:
                await _myComputerUserControl.PathChangedRecurseAsync(node.Path);
                break;
            case NodeType.MyComputerFolder:
                await _myComputerUserControl.PathChangedRecurseAsync(node.Path);
                break;
            case NodeType.MyComputerSpecialFolder:
                await _myComputerUserControl.PathChangedRecurseAsync(node.Path);
                break;
        }
    }

    private async void MusicExplorer_OnSelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
    {
        if (sender is not RadTreeView treeView)
        {
            return;
        }
        if (treeView.SelectedItem is not MusicExplorerNodeItem node)
        {
            return;
        }
        // The old node's offset must be saved before _vm.SelectedItem changes, because
        // SaveCurrentNodeScrollOffset reads the path from that property and the offset from the
        // tracks control, which still shows the old list.
        if (_vm.SelectedItem != null && _vm.SelectedItem != node)
        {
            SaveCurrentNodeScrollOffset();
        }
        _vm.SelectedItem = node;
        EmbedTracklistControl(node.NodeType);
        // Drives, folders and special folders under My Computer are handed to the file-system
        // control and return early. MyComputerRoot is not in this switch, so it goes on to
        // InternalOnSelectionChangedAsync.
        switch (node.NodeType)
        {
            case NodeType.MyComputerDrive:
                await _myComputerUserControl.PathChangedAsync(node.Path);
                return;
            case NodeType.MyComputerFolder:
                await _myComputerUserControl.PathChangedAsync(node.Path);
                return;
            case NodeType.MyComputerSpecialFolder:
                await _myComputerUserControl.PathChangedAsync(node.Path);
                return;
        }
        await InternalOnSelectionChangedAsync();
    }

    /// <summary>
    /// Rebuilds the stored selection by walking the saved path from a top-level item. At each level
    /// it loads children when the list is null or empty, matches titles ignoring case, and expands
    /// each parent on the way down. For example, 'Artists|A|Abba' expands 'Artists', then 'A', and
    /// ends at 'Abba'.
    /// </summary>
    public async Task RestoreLastNodeAsync()
    {
        var np = HeliumGlobal.Instance.LastMusicExplorerPath;
        if (string.IsNullOrEmpty(np))
        {
            return;
        }
        var partList = np.Split('|');
        var node = _vm.Items.FirstOrDefault(x => x.Title.Equals(partList[0], StringComparison.InvariantCultureIgnoreCase));
        if (node == null)
        {
            return;
        }
        var level = 1;
        while (level < partList.Length)
        {
            var part = partList[level];
            if (node.Children == null || node.Children.Count == 0)
            {
                await node.ReloadChildrenAsync(CancellationToken.None);
            }
            var child = node.Children?.FirstOrDefault(x => x.Title.Equals(part, StringComparison.InvariantCultureIgnoreCase));
            if (child == null)
            {
                // The walk stops at the first segment with no matching child. The final lookup
                // below still uses the full stored path rather than the deepest node reached.
                break;
            }
            node.IsExpanded = true;
            node = child;
            level++;
        }
        var treeItem = MusicExplorer.GetItemByPath(np);
        if (treeItem != null)
        {
            treeItem.IsSelected = true;
            MusicExplorer.BringPathIntoView(np);
        }
    }

    /// <summary>
    /// Turns a file-system path into a tree path under the Library root and selects it.
    /// 'D:\Music\Rock' becomes 'Library|D:|Music|Rock'. A UNC path keeps its leading pair of
    /// backslashes in one segment, so '\\srv\share\x' becomes 'Library|\\srv|share|x'.
    /// </summary>
    public async Task ExpandLibraryAsync(string path)
    {
        if (string.IsNullOrEmpty(path))
        {
            Log.Warning("ME: Path is null");
            return;
        }
        var builder = new StringBuilder();
        builder.Append("Library|");
        if (path.StartsWith("\\\\"))
        {
            builder.Append("\\\\");
            path = path.Substring(2);
        }
        builder.Append(path.Replace("\\", "|"));
        var np = builder.ToString();
        Log.Info("ME: browse to: " + np);
        var partList = np.Split('|');
        if (partList.Length == 0)
        {
            Log.Warning("ME: Partlist is null or empty");
            return;
        }
        var node = _vm.Items.FirstOrDefault(x => x.Title.Equals(partList[0], StringComparison.InvariantCultureIgnoreCase));
        if (node == null)
        {
            Log.Warning("ME: Node is null");
            return;
        }
        var level = 1;
        while (level < partList.Length)
        {
            var part = partList[level];
            // Children are loaded only for nodes whose list is null or empty. Unlike
            // RestoreLastNodeAsync, this walk does not set IsExpanded on the parents.
            if (node.Children == null || node.Children.Count == 0)
            {
                await node.ReloadChildrenAsync(CancellationToken.None);
            }
            var child = node.Children?.FirstOrDefault(x => x.Title.Equals(part, StringComparison.InvariantCultureIgnoreCase));
            if (child == null)
            {
                break;
            }
            node = child;
            level++;
        }
        var treeItem = MusicExplorer.GetItemByPath(np);
        if (treeItem != null)
        {
            treeItem.IsSelected = true;
            MusicExplorer.BringPathIntoView(np);
        }
    }

    /// <summary>
    /// Shared walker behind every BrowseTo method. It matches each '|' segment against child titles
    /// ignoring case, loads children when a list is null or empty, and stops at the first miss. It
    /// then selects the tree item for the full path, if one exists, and scrolls it into view.
    /// </summary>
    public async Task InternalBrowseToNodeByPath(string path)
    {
        var partList = path.Split('|');
        if (partList.Length == 0)
        {
            return;
        }
        var node = _vm.Items.FirstOrDefault(x => x.Title.Equals(partList[0], StringComparison.InvariantCultureIgnoreCase));
        if (node == null)
        {
            return;
        }
        var level = 1;
        while (level < partList.Length)
        {
            var part = partList[level];
            if (node.Children == null || node.Children.Count == 0)
            {
                await node.ReloadChildrenAsync(CancellationToken.None);
            }
            var child = node.Children?.FirstOrDefault(x => x.Title.Equals(part, StringComparison.InvariantCultureIgnoreCase));
            if (child == null)
            {
                break;
            }
            node = child;
            level++;
        }
        var treeItem = MusicExplorer.GetItemByPath(path);
        if (treeItem != null)
        {
            treeItem.IsSelected = true;
            MusicExplorer.BringPathIntoView(path);
        }
    }

    /// <summary>
    /// Artist nodes sit under a first-letter level, so the path is 'Artists|first character|name',
    /// for example 'Queen' gives 'Artists|Q|Queen'. The first character is taken as is, so 'queen'
    /// gives 'q', which the walk matches ignoring case.
    /// </summary>
    public async Task BrowseToArtist(HeliumTrack track)
    {
        var letter = track.Artist.Length > 0 ? track.Artist.Substring(0, 1) : string.Empty;
        var path = "Artists|" + letter + "|" + track.Artist;
        await InternalBrowseToNodeByPath(path);
    }

    public async Task BrowseToAlbum(HeliumTrack track)
    {
        // Releases, titles and genres use the same first-letter layout as artists, for example the
        // album 'Abbey Road' gives 'Releases|A|Abbey Road'.
        var letter = track.Album.Length > 0 ? track.Album.Substring(0, 1) : string.Empty;
        var path = "Releases|" + letter + "|" + track.Album;
        await InternalBrowseToNodeByPath(path);
    }

    public async Task BrowseToTitle(HeliumTrack track)
    {
        var letter = track.Title.Length > 0 ? track.Title.Substring(0, 1) : string.Empty;
        var path = "Titles|" + letter + "|" + track.Title;
        await InternalBrowseToNodeByPath(path);
    }

    public async Task BrowseToGenre(HeliumTrack track)
    {
        var letter = track.Genre.Length > 0 ? track.Genre.Substring(0, 1) : string.Empty;
        var path = "Genres|" + letter + "|" + track.Genre;
        await InternalBrowseToNodeByPath(path);
    }

    /// <summary>
    /// The year sits under a decade range built from NearestTenth. If NearestTenth(1987) returns
    /// 1980, the path is 'Release years|1980-1989|1987'.
    /// </summary>
    public async Task BrowseToYear(HeliumTrack track)
    {
        var decade = NodeBuilder.NearestTenth(track.ReleaseYear);
        var range = $"{decade}-{decade + 9}";
        var path = $"Release years|{range}|{track.ReleaseYear}";
        await InternalBrowseToNodeByPath(path);
    }

    /// <summary>
    /// Maps the track's folder to 'Library|' plus the path with each backslash replaced by '|'.
    /// Unlike ExpandLibraryAsync, there is no UNC handling or trailing-backslash trim here, so
    /// 'D:\Music\' gives 'Library|D:|Music|' with an empty last segment.
    /// </summary>
    public async Task BrowseToFolder(HeliumTrack track)
    {
        var path = "Library|" + track.Path.Replace("\\", "|");
        await InternalBrowseToNodeByPath(path);
    }

    public async Task BrowseToLabel(HeliumTrack track)
    {
        // Labels have no first-letter level: the label name is the second segment directly.
        var path = "Labels|" + track.Publisher;
        await InternalBrowseToNodeByPath(path);
    }

    public async Task BrowseToArtist(HeliumAlbum album)
    {
        var letter = album.AlbumArtist.Length > 0 ? album.AlbumArtist.Substring(0, 1) : string.Empty;
        var path = "Artists|" + letter + "|" + album.AlbumArtist;
        await InternalBrowseToNodeByPath(path);
    }

    public async Task BrowseToAlbum(HeliumAlbum album)
    {
        var letter = album.AlbumName.Length > 0 ? album.AlbumName.Substring(0, 1) : string.Empty;
        var path = "Releases|" + letter + "|" + album.AlbumName;
        await InternalBrowseToNodeByPath(path);
    }

    public async Task BrowseToGenre(HeliumAlbum album)
    {
        // An album's genre comes from GetAlbumGenre rather than from a single field.
        var genre = GeneralAppHelpers.GetAlbumGenre(album);
        var letter = genre.Length > 0 ? genre.Substring(0, 1) : string.Empty;
        var path = "Genres|" + letter + "|" + genre;
        await InternalBrowseToNodeByPath(path);
    }

    public async Task BrowseToYear(HeliumAlbum album)
    {
        var decade = NodeBuilder.NearestTenth(album.ReleaseYear);
        var range = $"{decade}-{decade + 9}";
        var path = $"Release years|{range}|{album.ReleaseYear}";
        await InternalBrowseToNodeByPath(path);
    }

    public async Task BrowseToFolder(HeliumAlbum album)
    {
        var path = "Library|" + album.AlbumPath.Replace("\\", "|");
        await InternalBrowseToNodeByPath(path);
    }

    public async Task BrowseToLabel(HeliumAlbum album)
    {
        var path = "Labels|" + album.AlbumLabel;
        await InternalBrowseToNodeByPath(path);
    }

    public async Task BrowseToSeries(HeliumAlbum album)
    {
        // Series nodes sit directly under the Series root, keyed by the album's PartOfSeries
        // value.
        var path = "Series|" + album.PartOfSeries;
        await InternalBrowseToNodeByPath(path);
    }

    public async Task BrowseToArtist(HeliumArtist artist)
    {
        var letter = artist.ArtistName.Length > 0 ? artist.ArtistName.Substring(0, 1) : string.Empty;
        var path = "Artists|" + letter + "|" + artist.ArtistName;
        await InternalBrowseToNodeByPath(path);
    }

    public async Task BrowseToLabel(HeliumLabel label)
    {
        var path = "Labels|" + label.LabelName;
        await InternalBrowseToNodeByPath(path);
    }

    /// <summary>
    /// Selects the tree item for the path only if it already exists; unlike
    /// InternalBrowseToNodeByPath, it loads no children. The tree-rebuild handlers and the rename
    /// flow use it to reselect a node by its captured path.
    /// </summary>
    private void BrowseToNode(string path)
    {
        var treeItem = MusicExplorer.GetItemByPath(path);
        if (treeItem != null)
        {
            treeItem.IsSelected = true;
            MusicExplorer.BringPathIntoView(path);
        }
    }

    /// <summary>
    /// Stores the left sidebar column width in the global setting that the constructor reads,
    /// truncated to an int, so 224.7 is stored as 224.
    /// </summary>
    private void TracklistFrame_OnSizeChanged(object sender, SizeChangedEventArgs e)
    {
        HeliumGlobal.Instance.MusicExplorerLeftSidebarWidth = (int)MELSB.Width.Value;
    }

    /// <summary>
    /// Leaving Handled false lets the context menu open. For each node type listed here that is
    /// done explicitly.
    /// </summary>
    private void RadContextMenu_OnOpening(object sender, RadRoutedEventArgs e)
    {
        if (sender is not RadContextMenu contextMenu)
        {
            return;
        }
        if (contextMenu.GetClickedElement<RadTreeViewItem>().Item is not MusicExplorerNodeItem node)
        {
            return;
        }
        switch (node.NodeType)
        {
            case NodeType.Folder:
            case NodeType.Artist:
            case NodeType.Album:
            case NodeType.Genre:
            case NodeType.Volume:
            case NodeType.AlbumFirstLetter:
            case NodeType.ArtistFirstLetter:
            case NodeType.TitleFirstLetter:
            case NodeType.AlbumCollectionRoot:
            case NodeType.AlbumCollection:
            case NodeType.LibraryVolumeRoot:
            case NodeType.CollectionVolumeFolder:
            case NodeType.PLSRoot:
            case NodeType.PLSFolder:
            case NodeType.PLSItem:
            case NodeType.WRRoot:
            case NodeType.MyComputerFolder:
            case NodeType.MyComputerSpecialFolder:
            case NodeType.RelationsArtist:
            case NodeType.RelationsRelatedArtist:
            case NodeType.RelationsRelatedArtistAlbum:
                e.Handled = false;
                break;
            default:
                var rootItem = new MusicExplorerRootItem { NodeType = node.NodeType };
                e.Handled = !rootItem.IsCustomizable && false;
                break;
        }
    }

    /// <summary>
    /// The menu's items are rebuilt for the clicked node's type each time it opens, and every item
    /// is wired to RadMenuItem_Click. Related-artist and related-album nodes reuse the artist and
    /// album menus.
    /// </summary>
    private void NodeContextMenu_Opened(object sender, RoutedEventArgs e)
    {
        if (sender is not RadContextMenu contextMenu)
        {
            return;
        }
        var treeItem = contextMenu.GetClickedElement<RadTreeViewItem>();
        if (treeItem == null)
        {
            return;
        }
        if (treeItem.Item is not MusicExplorerNodeItem node)
        {
            return;
        }
        switch (node.NodeType)
        {
            case NodeType.Folder:
                MenuBuilder.BuildMeLibraryMenu(contextMenu, RadMenuItem_Click, treeItem);
                break;
            case NodeType.Library:
                MenuBuilder.BuildLibraryRootMenu(contextMenu, RadMenuItem_Click);
                break;
            case NodeType.AlbumFirstLetter:
                MenuBuilder.BuildMEAlbumLetterMenu(contextMenu, RadMenuItem_Click);
                break;
            case NodeType.Artist:
                MenuBuilder.BuildMEArtistMenu(contextMenu, RadMenuItem_Click, treeItem);
                break;
            case NodeType.ArtistFirstLetter:
                MenuBuilder.BuildMEAlbumLetterMenu(contextMenu, RadMenuItem_Click);
                break;
            case NodeType.Album:
                MenuBuilder.BuildMEAlbumMenu(contextMenu, RadMenuItem_Click, treeItem);
                break;
            case NodeType.TitleFirstLetter:
                MenuBuilder.BuildMEAlbumLetterMenu(contextMenu, RadMenuItem_Click);
                break;
            case NodeType.Volume:
            case NodeType.LibraryVolumeRoot:
            case NodeType.CollectionVolumeFolder:
                MenuBuilder.BuildMeCollectionVolumeMenu(contextMenu, RadMenuItem_Click);
                break;
            case NodeType.AlbumCollectionRoot:
            case NodeType.AlbumCollection:
                MenuBuilder.BuildMeAlbumCollectionMenu(contextMenu, RadMenuItem_Click);
                break;
            case NodeType.PLSRoot:
                MenuBuilder.BuildMePlsRootMenu(contextMenu, RadMenuItem_Click);
                break;
            case NodeType.WRRoot:
                MenuBuilder.BuildMeWebRadioRootMenu(contextMenu, RadMenuItem_Click);
                break;
            case NodeType.PLSFolder:
                MenuBuilder.BuildMePlsFolderMenu(contextMenu, RadMenuItem_Click);
                break;
            case NodeType.PLSItem:
                MenuBuilder.BuildMePlsItemMenu(contextMenu, RadMenuItem_Click);
                break;
            case NodeType.Genre:
                MenuBuilder.BuildMeGenreItemMenu(contextMenu, RadMenuItem_Click);
                break;
            case NodeType.MyComputerFolder:
                MenuBuilder.BuildMyComputerTreeMenu(contextMenu, RadMenuItem_Click);
                break;
            case NodeType.MyComputerSpecialFolder:
                MenuBuilder.BuildMyComputerSpecialTreeMenu(contextMenu, RadMenuItem_Click);
                break;
            case NodeType.RelationsArtist:
                MenuBuilder.BuildMERelationArtistMenu(contextMenu, RadMenuItem_Click);
                break;
            case NodeType.RelationsRelatedArtist:
                MenuBuilder.BuildMEArtistMenu(contextMenu, RadMenuItem_Click, treeItem);
                break;
            case NodeType.RelationsRelatedArtistAlbum:
                MenuBuilder.BuildMEAlbumMenu(contextMenu, RadMenuItem_Click, treeItem);
                break;
            // Root nodes get the default explorer menu when their MusicExplorerRootItem reports
            // IsCustomizable; every other node type not listed above gets the non-explorer default
            // menu.
            default:
                var isCustomizable = false;
                if (node.IsRoot)
                {
                    isCustomizable = new MusicExplorerRootItem { NodeType = node.NodeType }.IsCustomizable;
                }
                if (isCustomizable)
                {
                    MenuBuilder.BuildDefaultMeItemMenu(contextMenu, RadMenuItem_Click);
                }
                else
                {
                    MenuBuilder.BuildDefaultNoMeMenu(contextMenu, RadMenuItem_Click);
                }
                break;
        }
        // Selecting the right-clicked node starts the normal selection pipeline, so opening a menu
        // also loads that node's tracks.
        MusicExplorer.SelectedItem = node;
    }

    /// <summary>
    /// Runs the action behind a context menu item. The int Tag set by MenuBuilder picks the branch,
    /// and the node comes from the element the menu was opened on. Most branches first call
    /// UnlockPartymode and return if it fails. The ungated ones include showing details, genres or
    /// similar items, opening Explorer or properties, refreshing and enqueueing last.
    /// </summary>
    private async void RadMenuItem_Click(object sender, RadRoutedEventArgs e)
    {
        if (sender is not RadMenuItem menuItem)
        {
            return;
        }
        var tag = (int)menuItem.Tag;
        if (menuItem.Menu is not RadContextMenu contextMenu)
        {
            return;
        }
        if (contextMenu.GetClickedElement<RadTreeViewItem>().Item is not MusicExplorerNodeItem node)
        {
            return;
        }
        var folderId = 0;
        string folder;
        switch (tag)
        {
            case 24:
                // Opens the genres view for the clicked node's title.
                await GeneralAppHelpers.GetMainWindow.ShowGenresView(node.Title, true);
                break;
            case 0:
                if (!GeneralAppHelpers.UnlockPartymode())
                {
                    return;
                }
                GeneralToolHelpers.CopyFolder(node.Path);
                break;
            case 1:
                if (!GeneralAppHelpers.UnlockPartymode())
                {
                    return;
                }
                if (GeneralAppHelpers.MoveFolder(node.Path))
                {
                    await _vm.RefreshAsync(false);
                }
                break;
            case 2:
                if (!GeneralAppHelpers.UnlockPartymode())
                {
                    return;
                }
                if (await GeneralAppHelpers.RenameFolderAsync(node.Path))
                {
                    await _vm.RefreshAsync(true);
                }
                break;
            case 3:
                // The shortened folder name is only written to the debug log; Explorer is opened
                // with the node's full path.
                folder = FileSystemHelper.ShortFileName(node.Path);
                folder = FileSystemHelper.IncludeTrailingBackslash(folder);
                Log.Debug("Browse folder: " + folder);
                GeneralAppHelpers.OpenWindowsExplorer(node.Path, true);
                break;
            case 4:
                if (!GeneralAppHelpers.UnlockPartymode())
                {
                    return;
                }
                if (await GeneralAppHelpers.RemoveFolder(node.Path, false))
                {
                    await _vm.RefreshAsync(false);
                }
                break;
            case 5:
                if (!GeneralAppHelpers.UnlockPartymode())
                {
                    return;
                }
                if (await GeneralAppHelpers.RenameArtist(node.Title, node.Id))
                {
                    await _vm.RefreshAsync(false);
                }
                break;
            case 6:
                if (!GeneralAppHelpers.UnlockPartymode())
                {
                    return;
                }
                if (await GeneralAppHelpers.RenameAlbum(node.Title, node.Id))
                {
                    await _vm.RefreshAsync(false);
                }
                break;
            case 7:
                if (!GeneralAppHelpers.UnlockPartymode())
                {
                    return;
                }
                GeneralAppHelpers.GetMainWindow.UpdateSpecificFolder(node.Path);
                break;
            case 8:
                GeneralAppHelpers.GetMainWindow.ShowArtistDetails(node.Id, true);
                break;
            case 34:
                GeneralAppHelpers.GetMainWindow.ShowSimilarArtists(node.Id, node.Title, HeliumRelationTypes.Similar, true);
                break;
            case 35:
                GeneralAppHelpers.GetMainWindow.ShowSimilarAlbums(node.Id, true);
                break;
            case 9:
                GeneralAppHelpers.GetMainWindow.ShowAlbumsDetails(node.Id, true);
                break;
            case 10:
                if (!GeneralAppHelpers.UnlockPartymode())
                {
                    return;
                }
                GeneralAppHelpers.GetMainWindow.ManageCollectionVolumes();
                break;
            case 11:
                if (!GeneralAppHelpers.UnlockPartymode())
                {
                    return;
                }
                GeneralAppHelpers.GetMainWindow.ManageAlbumCollections();
                break;
            case 12:
                if (!GeneralAppHelpers.UnlockPartymode())
                {
                    return;
                }
                // Both editors get the tracks page's selected files, whichever control is shown.
                // The global UseAdvancedTagEditor setting chooses which editor opens.
                if (HeliumGlobal.Instance.UseAdvancedTagEditor)
                {
                    GeneralAppHelpers.StartAteModal(await _tracksPage.SelectedFilesAsync(), false);
                }
                else
                {
                    GeneralAppHelpers.StartTagEditorModal(await _tracksPage.SelectedFilesAsync(), false, false);
                }
                break;
            case 13:
                if (!GeneralAppHelpers.UnlockPartymode())
                {
                    return;
                }
                DeviceSyncWindow.ShowFileSync(node.Path);
                break;
            case 14:
                await _vm.RefreshAsync(false);
                break;
            case 30:
                if (!GeneralAppHelpers.UnlockPartymode())
                {
                    return;
                }
                // Play, play next and play last all take the tracks page's selection, not the
                // clicked node. The two enqueue branches then publish RefreshPlayqueueEvent.
                GeneralAppHelpers.PlayTracks(_tracksPage.SelectedTracks);
                break;
            case 31:
                if (!GeneralAppHelpers.UnlockPartymode())
                {
                    return;
                }
                GeneralAppHelpers.PlayTracksNext(_tracksPage.SelectedTracks);
                await EventAggregator.PublishAsync(new RefreshPlayqueueEvent());
                break;
            case 32:
                GeneralAppHelpers.PlayTracksLast(_tracksPage.SelectedTracks);
                await EventAggregator.PublishAsync(new RefreshPlayqueueEvent());
                break;
            case 15:
                if (!GeneralAppHelpers.UnlockPartymode())
                {
                    return;
                }
                // folderId stays 0 unless the clicked node is a playlist folder, in which case
                // that folder's id is used.
                if (node.NodeType == NodeType.PLSFolder)
                {
                    folderId = node.Id;
                }
                await GeneralAppHelpers.NewPlaylistFolderAsync(folderId);
                break;
            case 19:
                if (!GeneralAppHelpers.UnlockPartymode())
                {
                    return;
                }
                if (node.NodeType == NodeType.PLSFolder)
                {
                    folderId = node.Id;
                }
                await GeneralAppHelpers.DeletePlaylistFolderAsync(folderId);
                break;
            case 16:
                if (!GeneralAppHelpers.UnlockPartymode())
                {
                    return;
                }
                // The new playlist's folder comes from the clicked node: a playlist item's
                // containing folder is looked up, a playlist folder uses its own id, and anything
                // else uses 0.
                folderId = 0;
                if (node.NodeType == NodeType.PLSItem)
                {
                    folderId = await PlaylistBusiness.GetPlaylistFolderByPlaylistIdAsync(node.Id);
                }
                else if (node.NodeType == NodeType.PLSFolder)
                {
                    folderId = node.Id;
                }
                if (GeneralAppHelpers.NewPlaylist(folderId))
                {
                    // After creation the playlist data is reread and PlaylistCreatedFromMeEvent is
                    // published. The clicked node is then hard-refreshed.
                    await NodeBuilder.ReadPlaylistsAndFoldersAsync();
                    await EventAggregator.PublishAsync(new PlaylistCreatedFromMeEvent());
                    try
                    {
                        await _vm.HardRefreshAsync(node);
                    }
                    catch
                    {
                        GeneralAppHelpers.InvokeOnUiThread(() =>
                        {
                            MessageBoxWindow.ShowMessage("Cannot refresh the selected node", "");
                        });
                    }
                }
                break;
            case 17:
                if (!GeneralAppHelpers.UnlockPartymode())
                {
                    return;
                }
                await GeneralAppHelpers.PlayPlaylistAsync(node.Id);
                break;
            case 33:
                if (!GeneralAppHelpers.UnlockPartymode())
                {
                    return;
                }
                await GeneralAppHelpers.OpenPlaylistInNewWindowAsync(node.Id);
                _tracksPage.TracksControl.SetThickness(new Thickness(-160d, 0d, 0d, 0d));
                break;
            case 21:
                if (!GeneralAppHelpers.UnlockPartymode())
                {
                    return;
                }
                await GeneralAppHelpers.EnqueuePlaylistNextAsync(node.Id);
                break;
            case 22:
                await GeneralAppHelpers.EnqueuePlaylistLastAsync(node.Id);
                break;
            case 18:
                if (!GeneralAppHelpers.UnlockPartymode())
                {
                    return;
                }
                GeneralAppHelpers.DeletePlaylist(node.Id);
                break;
            case 20:
                if (!GeneralAppHelpers.UnlockPartymode())
                {
                    return;
                }
                await GeneralAppHelpers.RenamePlaylistFolderAsync(await PlaylistBusiness.GetFolderByIdAsync(node.Id));
                break;
            case 23:
                if (!GeneralAppHelpers.UnlockPartymode())
                {
                    return;
                }
                await GeneralAppHelpers.RenamePlaylistAsync(await PlaylistBusiness.GetPlaylistByIdAsync(node.Id));
                break;
            case 25:
            {
                if (!GeneralAppHelpers.UnlockPartymode())
                {
                    return;
                }
                // The channel editor is called with no existing channel. Only a saved result is
                // stored, and WebRadioChannelCreatedEvent then makes OnWebRadioChannelCreated
                // reread the channels.
                var (saved, channel) = WebRadioChannelWindow.EditWebRadioChannel(null);
                if (saved)
                {
                    GeneralBusiness.GeneralBusinessFactory(ConnectionProps, Log, FromGenerator).AddNewWebRadioChannel(channel);
                    await EventAggregator.PublishAsync(new WebRadioChannelCreatedEvent());
                }
                break;
            }
            case 29:
            {
                if (!GeneralAppHelpers.UnlockPartymode())
                {
                    return;
                }
                // The settings entry for this root type may be null if none matches, and it is
                // passed to the dialog either way. The dialog opens only when
                // ShowUpgradeVersionDialog is true.
                var rootItem = NewMusicExplorerSettings.Instance.RootNodes.FirstOrDefault(x => x.NodeType == node.NodeType);
                if (!GeneralAppHelpers.ShowUpgradeVersionDialog)
                {
                    return;
                }
                var customizeDialog = new NewCustomizeMusicExplorerNode();
                try
                {
                    customizeDialog.Populate(rootItem);
                    customizeDialog.ShowDialog();
                    // Only OK (the view model's apply) writes the new children; Cancel and the close button leave them.
                    if (customizeDialog.IsDirty)
                    {
                        NewMusicExplorerSettings.SaveSettings();
                        await _vm.RefreshAsync(false);
                    }
                }
                catch (Exception ex)
                {
                    Log.Warning("Unable to customize node(1): " + ex.Message);
                    MessageBoxWindow.ShowMessage("Unable to customize node.", "");
                }
                break;
            }
            case 36:
                if (!GeneralAppHelpers.UnlockPartymode())
                {
                    return;
                }
                // These My Computer folder actions refresh the tree whatever the helper reports;
                // new folder and copy use a soft refresh, rename and remove a hard one.
                GeneralAppHelpers.NewFolder(node.Path);
                await _vm.RefreshAsync(false);
                break;
            case 37:
                if (!GeneralAppHelpers.UnlockPartymode())
                {
                    return;
                }
                await GeneralAppHelpers.RenameFolderAsync(node.Path);
                await _vm.RefreshAsync(true);
                break;
            case 38:
                if (!GeneralAppHelpers.UnlockPartymode())
                {
                    return;
                }
                await GeneralAppHelpers.RemoveFolder(node.Path, true);
                await _vm.RefreshAsync(true);
                break;
            case 46:
                if (!GeneralAppHelpers.UnlockPartymode())
                {
                    return;
                }
                // Favourites are only re-read through a hard refresh when the service reports that
                // the path was actually added or removed.
                if (MyComputerFavouriteService.Instance.AddPath(node.Path))
                {
                    await _vm.RefreshAsync(true);
                }
                break;
            case 47:
                if (!GeneralAppHelpers.UnlockPartymode())
                {
                    return;
                }
                if (MyComputerFavouriteService.Instance.RemovePath(node.Path))
                {
                    await _vm.RefreshAsync(true);
                }
                break;
            case 39:
                if (!GeneralAppHelpers.UnlockPartymode())
                {
                    return;
                }
                GeneralToolHelpers.CopyFolder(node.Path);
                await _vm.RefreshAsync(false);
                break;
            case 40:
                if (!GeneralAppHelpers.UnlockPartymode())
                {
                    return;
                }
                if (GeneralAppHelpers.MoveFolder(node.Path))
                {
                    await _vm.RefreshAsync(true);
                }
                break;
            case 41:
                var nodePath = node.Path;
                // Reopens the explorer through the main window at the clicked node's file-system
                // path.
                await GeneralAppHelpers.GetMainWindow.ShowMusicExplorerAsync(nodePath, true);
                break;
            case 42:
                folder = FileSystemHelper.ShortFileName(node.Path);
                folder = FileSystemHelper.IncludeTrailingBackslash(folder);
                Log.Debug("Browse folder: " + folder);
                GeneralAppHelpers.OpenWindowsExplorer(node.Path, true);
                break;
            case 43:
                if (!GeneralAppHelpers.UnlockPartymode())
                {
                    return;
                }
                GeneralAppHelpers.GeneralAddToDbDirect(node.Path);
                await _vm.RefreshAsync(false);
                break;
            case 44:
                if (!GeneralAppHelpers.UnlockPartymode())
                {
                    return;
                }
                GeneralAppHelpers.GetMainWindow.UpdateSpecificFolder(node.Path);
                break;
            case 45:
                ShellInterop.ShowFileProperties(node.Path);
                break;
            case 51:
                await MusicExplorerScanRecurse();
                break;
        }
    }

    /// <summary>
    /// Empties the tracks page on the UI thread. InternalRestorePath marshals its work the same
    /// way, and ReselectPath calls both.
    /// </summary>
    private void ClearTracklist()
    {
        GeneralAppHelpers.InvokeOnUiThread(() =>
        {
            _tracksPage.UpdateItemSource(null);
        });
    }

    /// <summary>
    /// Like the other selection members below, this forwards to whichever of the two embedded
    /// controls is currently the presenter's content, so callers get the selection the user is
    /// looking at.
    /// </summary>
    public string SelectedFile
    {
        get
        {
            if (TracklistContentPresenter.Content != _myComputerUserControl)
            {
                return _tracksPage.SelectedFile;
            }
            return _myComputerUserControl.SelectedFile;
        }
    }

    public async Task<IMFileList> SelectedFilesAsync()
    {
        if (TracklistContentPresenter.Content != _myComputerUserControl)
        {
            return await _tracksPage.SelectedFilesAsync();
        }
        return await _myComputerUserControl.SelectedFilesAsync();
    }

    /// <summary>
    /// Always counts the tracks page's selection, even while the file-system control is shown.
    /// </summary>
    public async Task<int> SelectedFilesCountAsync()
    {
        return await _tracksPage.SelectedFilesCountAsync();
    }

    public void SyncSongPositionBar()
    {
        _tracksPage.TracksControl.RefreshGridViewItems();
    }

    public async Task<bool> ViewHasFilesAsync()
    {
        if (TracklistContentPresenter.Content != _myComputerUserControl)
        {
            return await _tracksPage.ViewHasFilesAsync();
        }
        return await _myComputerUserControl.ViewHasFilesAsync();
    }

    public async Task SelectAllFilesIfNoneSelectedAsync()
    {
        if (TracklistContentPresenter.Content != _myComputerUserControl)
        {
            await _tracksPage.SelectAllFilesIfNoneSelectedAsync();
            return;
        }
        await _myComputerUserControl.SelectAllFilesIfNoneSelectedAsync();
    }

    public void ToggleMultiselect()
    {
    }

    public async Task<IEnumerable<HeliumAlbum>> SelectedAlbumsAsync()
    {
        return await _tracksPage.SelectedAlbumsAsync();
    }

    public async Task<IEnumerable<HeliumArtist>> SelectedArtistsAsync()
    {
        return await _tracksPage.SelectedArtistsAsync();
    }

    public IEnumerable<INeonTrack> SelectedNeonTracks
    {
        get
        {
            if (TracklistContentPresenter.Content == _myComputerUserControl)
            {
                return _myComputerUserControl.SelectedNeonTracks;
            }
            return _tracksPage.SelectedNeonTracks;
        }
    }

    public IEnumerable<INeonAlbum> SelectedNeonAlbums
    {
        get
        {
            if (TracklistContentPresenter.Content == _myComputerUserControl)
            {
                return _myComputerUserControl.SelectedNeonAlbums;
            }
            return _tracksPage.SelectedNeonAlbums;
        }
    }

    public IEnumerable<INeonArtist> SelectedNeonArtists
    {
        get
        {
            if (TracklistContentPresenter.Content == _myComputerUserControl)
            {
                // The file-system control has no artist selection, so an empty array is returned
                // while it is shown.
                return Array.Empty<INeonArtist>();
            }
            return _tracksPage.SelectedNeonArtists;
        }
    }

    public RelayCommand ActiveExecScriptCommand => _tracksPage.ActiveExecScriptCommand;

    public RelayCommand ActiveSetReleaseTypeCommand => _tracksPage.ActiveSetReleaseTypeCommand;

    public IMFileList AllFilesInView => _tracksPage.AllFilesInView;

    public INeonAlbum SelectedAlbum => _tracksPage.SelectedAlbum;

    public void InvokeSelectColumns()
    {
        _tracksPage.InvokeSelectColumns();
    }

    public void ToggleQuickTagEditor(bool change = true)
    {
        _tracksPage.ToggleQuickTagEditor(change);
    }

    public void SetFocusToListView()
    {
        Log.Info("NewMusicExplorerUserControl: SetFocusToListView");
        _tracksPage.SetFocusToListView();
    }

    public static void ChangePicture()
    {
    }

    public static void DownloadPicture()
    {
    }

    /// <summary>
    /// The null-conditional yields null rather than throwing if the tracks page field is null.
    /// </summary>
    public string StatusbarText => _tracksPage?.StatusbarText;

    /// <summary>
    /// Saves the selected path, the current scroll offset and the view model state, then unloads
    /// the tracks page. The offset is read while the tracks page still holds its list, before its
    /// own UnloadContent runs.
    /// </summary>
    public void UnloadContent()
    {
        HeliumGlobal.Instance.LastMusicExplorerPath = NodeHelper.FullPath(_vm.SelectedItem);
        SaveCurrentNodeScrollOffset();
        _vm.SaveState();
        _tracksPage.UnloadContent();
    }

    /// <summary>
    /// Records the tracks control's current scroll offset under the selected node's path and
    /// overwrites any earlier value, for example 'Artists|A|Abba' mapped to 350.0. The offset is
    /// read from the tracks control even while the file-system control is shown.
    /// </summary>
    private void SaveCurrentNodeScrollOffset()
    {
        if (_vm.SelectedItem == null)
        {
            return;
        }
        var path = NodeHelper.FullPath(_vm.SelectedItem);
        if (!string.IsNullOrEmpty(path))
        {
            _nodeScrollOffsets[path] = _tracksPage.TracksControl.GetTracklistScrollOffset();
        }
    }

    /// <summary>
    /// F5 refreshes the file-system control for My Computer drives, folders and special folders.
    /// For other nodes, and when nothing is selected, it refreshes the tree, as a hard refresh when
    /// either Ctrl key is held at that moment.
    /// </summary>
    private async void MusicExplorer_OnKeyDown(object sender, KeyEventArgs e)
    {
        if (e.Key != Key.F5)
        {
            return;
        }
        var nodeType = _vm.SelectedItem?.NodeType;
        if (nodeType is NodeType.MyComputerDrive or NodeType.MyComputerFolder or NodeType.MyComputerSpecialFolder)
        {
            await _myComputerUserControl.RefreshAsync();
        }
        else
        {
            var hardRefresh = Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl);
            await _vm.RefreshAsync(hardRefresh);
        }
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
    /// Each prepared container gets its icon from the node and its depth in the tree; the node can
    /// be null when the item is not a MusicExplorerNodeItem.
    /// </summary>
    private void MusicExplorer_OnItemPrepared(object sender, RadTreeViewItemPreparedEventArgs e)
    {
        var node = e.PreparedItem.Item as MusicExplorerNodeItem;
        NodeIconManager.AssignIcon(e, node, e.PreparedItem.Level);
    }

    /// <summary>
    /// Reruns the selection pipeline for the current node, which reloads its tracks from the view
    /// model.
    /// </summary>
    public async void UndoChanges()
    {
        await InternalOnSelectionChangedAsync();
    }

    /// <summary>
    /// Returns the selected node's directory only for Folder nodes; every other case, including no
    /// selection, gives an empty string.
    /// </summary>
    public string SelectedFolder
    {
        get
        {
            var node = (MusicExplorerNodeItem)MusicExplorer.SelectedItem;
            if (node != null && node.NodeType == NodeType.Folder)
            {
                return node.Path;
            }
            return string.Empty;
        }
    }

    /// <summary>
    /// All four My Computer node types show the file-system control, including MyComputerRoot, and
    /// every other type shows the tracks page. Content is reassigned only when it differs from the
    /// control already shown.
    /// </summary>
    private void EmbedTracklistControl(NodeType nodeType)
    {
        if (nodeType is NodeType.MyComputerRoot or NodeType.MyComputerDrive or NodeType.MyComputerFolder or NodeType.MyComputerSpecialFolder)
        {
            if (TracklistContentPresenter.Content != _myComputerUserControl)
            {
                TracklistContentPresenter.Content = _myComputerUserControl;
            }
        }
        else if (TracklistContentPresenter.Content != _tracksPage)
        {
            TracklistContentPresenter.Content = _tracksPage;
        }
    }

    /// <summary>
    /// Maps each argument to its BrowseTo method for the album. Undefined, and any value not
    /// listed, does nothing.
    /// </summary>
    public async Task NavigateToNode(MusicExplorerArgs args, HeliumAlbum album)
    {
        switch (args)
        {
            case MusicExplorerArgs.Artist:
                await BrowseToArtist(album);
                break;
            case MusicExplorerArgs.Album:
                await BrowseToAlbum(album);
                break;
            case MusicExplorerArgs.Genre:
                await BrowseToGenre(album);
                break;
            case MusicExplorerArgs.Year:
                await BrowseToYear(album);
                break;
            case MusicExplorerArgs.Folder:
                await BrowseToFolder(album);
                break;
            case MusicExplorerArgs.Label:
                await BrowseToLabel(album);
                break;
            case MusicExplorerArgs.Series:
                await BrowseToSeries(album);
                break;
        }
    }

    /// <summary>
    /// Only MusicExplorerArgs.Artist has an effect for an artist; any other value is ignored. The
    /// label overload below follows the same rule with Label.
    /// </summary>
    public async Task NavigateToNode(MusicExplorerArgs args, HeliumArtist artist)
    {
        if (args == MusicExplorerArgs.Artist)
        {
            await BrowseToArtist(artist);
        }
    }

    public async Task NavigateToNode(MusicExplorerArgs args, HeliumLabel label)
    {
        if (args == MusicExplorerArgs.Label)
        {
            await BrowseToLabel(label);
        }
    }

    /// <summary>
    /// Each web radio change rereads the channel data and refreshes the tracks page's channel list;
    /// the tree itself is not refreshed by these handlers.
    /// </summary>
    private async Task OnWebRadioChannelCreated(WebRadioChannelCreatedEvent data)
    {
        await NodeBuilder.ReadWebRadioChannelsAsync();
        await _tracksPage.RefreshWebradioChannelsAsync();
    }

    private async Task OnWebRadioChannelUpdated(WebRadioChannelUpdatedEvent data)
    {
        await NodeBuilder.ReadWebRadioChannelsAsync();
        await _tracksPage.RefreshWebradioChannelsAsync();
    }

    private async Task OnWebRadioChannelRemoved(WebRadioChannelRemovedEvent data)
    {
        await NodeBuilder.ReadWebRadioChannelsAsync();
        await _tracksPage.RefreshWebradioChannelsAsync();
    }

    private async Task OnAlbumFavouriteChangedSoft(AlbumFavouriteChangedSoftEvent data)
    {
        await _vm.RefreshAsync(false);
    }

    private void OnBpmUpdate(BpmUpdatedEvent data)
    {
        _tracksPage.UpdateBpmForTrack(data.DetailId);
    }

    private void OnAdvancedFilterToggled(AdvancedFilterToggledEvent data)
    {
        HideShowFilter();
    }

    private async Task OnTracksMoved(TracksMovedEvent data)
    {
        await _vm.RefreshAsync(false);
    }

    /// <summary>
    /// AvoidRefresh is computed from the selection before the playlist data is reread and the tree
    /// refreshed. If the selected node's type is in CanAvoidRefresh's list, the ReselectPath call
    /// that the refresh may trigger returns once, keeping the current selection and tracklist.
    /// </summary>
    private async Task OnPlaylistDeleted(PlaylistDeletedEvent data)
    {
        AvoidRefresh = CanAvoidRefresh();
        await NodeBuilder.ReadPlaylistsAndFoldersAsync();
        await _vm.RefreshAsync(false);
    }

    private async Task OnPlaylistCreated(PlaylistCreatedEvent data)
    {
        AvoidRefresh = CanAvoidRefresh();
        await NodeBuilder.ReadPlaylistsAndFoldersAsync();
        await _vm.RefreshAsync(false);
    }

    private async Task OnOpenMusicExplorerPath(OpenMusicExplorerPathEvent data)
    {
        // Trailing backslashes are removed first so the Library path built by ExpandLibraryAsync
        // has no empty last segment.
        var path = FileSystemHelper.ExcludeTrailingBackslash(data.Path);
        await ExpandLibraryAsync(path);
    }

    private async Task OnActionExecuted(ActionExecutedEvent data)
    {
        await Refresh();
    }

    private void OnRatingChanged(RatingChangedEvent data)
    {
        _tracksPage.Rebind(true, true);
    }

    private async Task OnDatabaseUpdated(DatabaseUpdatedEvent data)
    {
        // The queued refresh flag is cleared because this handler refreshes at once. It then
        // reloads tracks for the same selected node and, on the UI thread, resets the list and
        // restores the selected album. The deletion, removal and file-added handlers follow the
        // same steps.
        HeliumGlobal.Instance.HasQueuedMeRefresh = false;
        await _vm.RefreshAsync(false);
        await _vm.UpdateTrackListAsync(_vm.SelectedItem);
        GeneralAppHelpers.InvokeOnUiThread(() =>
        {
            _tracksPage.UpdateItemSource(_vm.Tracks);
            _tracksPage.AlbumsRoot.RestoreSelectedAlbum();
        });
    }

    /// <summary>
    /// The path is captured before ReinitTree because the rebuilt tree has new item objects.
    /// ItemsSource is then reassigned and the node is reselected by path if its item exists.
    /// </summary>
    private void OnMusicExplorerNodesChanged(MusicExplorerNodesChangedEvent data)
    {
        var path = NodeHelper.FullPath(_vm.SelectedItem);
        _vm.ReinitTree();
        MusicExplorer.ItemsSource = _vm.Items;
        BrowseToNode(path);
    }

    private async Task OnPlaylistFolderCreated(PlaylistFolderCreatedEvent data)
    {
        AvoidRefresh = CanAvoidRefresh();
        await NodeBuilder.ReadPlaylistsAndFoldersAsync();
        await _vm.RefreshAsync(false);
    }

    private async Task OnPlaylistRenamed(PlaylistRenamedEvent data)
    {
        AvoidRefresh = CanAvoidRefresh();
        await NodeBuilder.ReadPlaylistsAndFoldersAsync();
        await _vm.RefreshAsync(false);
    }

    private async Task OnPlaylistFolderRenamed(PlaylistFolderRenamedEvent data)
    {
        AvoidRefresh = CanAvoidRefresh();
        await NodeBuilder.ReadPlaylistsAndFoldersAsync();
        await _vm.RefreshAsync(false);
    }

    private async Task OnPlaylistFolderDeleted(PlaylistFolderDeletedEvent data)
    {
        AvoidRefresh = CanAvoidRefresh();
        await NodeBuilder.ReadPlaylistsAndFoldersAsync();
        await _vm.RefreshAsync(false);
    }

    private void OnDropOperationCompleted(DropOperationCompletedEvent data)
    {
        var tag = _tracksPage.TracksControl.GetTag();
        // Only drops whose tag matches this tracks control's tag, "ME" as set in the constructor,
        // cause a rebind; drops reported by other views are ignored.
        if (data.Tag == tag)
        {
            _tracksPage.Rebind(true, true);
        }
    }

    /// <summary>
    /// Besides the tree rebuild and reselection that node changes also get, option changes update
    /// the tracks page's options and re-evaluate the filter panel's visibility.
    /// </summary>
    private void OnOptionsUpdated(OptionsUpdatedEvent data)
    {
        _tracksPage.UpdateOptions();
        var path = NodeHelper.FullPath(_vm.SelectedItem);
        _vm.ReinitTree();
        HideShowFilter();
        MusicExplorer.ItemsSource = _vm.Items;
        BrowseToNode(path);
    }

    private async Task OnColVolUpdated(ColVolUpdatedEvent data)
    {
        // The filter's collection list is refreshed before the tree, so both show the new
        // collection and volume data.
        FilterControl.RefreshCollections();
        await _vm.RefreshAsync(false);
    }

    private async Task OnArtistFavouriteChangedSoft(ArtistFavouriteChangedSoftEvent data)
    {
        await _vm.RefreshAsync(false);
    }

    private async Task OnAlbumDeleted(AlbumDeletedEvent data)
    {
        HeliumGlobal.Instance.HasQueuedMeRefresh = false;
        await _vm.RefreshAsync(false);
        await _vm.UpdateTrackListAsync(_vm.SelectedItem);
        GeneralAppHelpers.InvokeOnUiThread(() =>
        {
            _tracksPage.UpdateItemSource(_vm.Tracks);
            _tracksPage.AlbumsRoot.RestoreSelectedAlbum();
        });
    }

    private async Task OnAlbumsDeleted(AlbumsDeletedEvent data)
    {
        HeliumGlobal.Instance.HasQueuedMeRefresh = false;
        await _vm.RefreshAsync(false);
        await _vm.UpdateTrackListAsync(_vm.SelectedItem);
        GeneralAppHelpers.InvokeOnUiThread(() =>
        {
            _tracksPage.UpdateItemSource(_vm.Tracks);
            _tracksPage.AlbumsRoot.RestoreSelectedAlbum();
        });
    }

    private void OnFileUpdated(FileUpdatedEvent data)
    {
        // File updates are ignored unless this view is the active one; when it is, the tracks page
        // refreshes its items on the UI thread.
        if (GlobalViewStates.ActiveViewType != ViewTypes.MusicExplorer)
        {
            return;
        }
        GeneralAppHelpers.InvokeOnUiThread(() =>
        {
            _tracksPage.RefreshItems();
        });
    }

    private void OnRedrawAlbumView(RedrawAlbumViewEvent data)
    {
        _tracksPage.AlbumsRoot.OnRefreshAlbumView();
    }

    private async Task OnFilesTagged(FilesTaggedEvent data)
    {
        // The tree is refreshed after tagging unless the selected node is backed by the file
        // system or by file types. With no selection, it always refreshes.
        var doRefresh = true;
        if (_vm.SelectedItem != null)
        {
            var nodeType = _vm.SelectedItem.NodeType;
            doRefresh = nodeType is not (NodeType.Folder
                or NodeType.FolderFiles
                or NodeType.DevicesRoot
                or NodeType.MyComputerFavourites
                or NodeType.MyComputerDrive
                or NodeType.MyComputerFolder
                or NodeType.MyComputerRoot
                or NodeType.MyComputerSpecialFolder
                or NodeType.FileType
                or NodeType.FileTypeFolder);
        }
        // Awaiting the dispatcher operation waits until the delegate returns its Task, not until
        // that Task finishes, so this handler can complete before the refresh does.
        await GeneralAppHelpers.CurrentDispatcher.InvokeAsync<Task>(async () =>
        {
            if (doRefresh)
            {
                await _vm.RefreshAsync(false);
            }
            // Search results are always rebuilt after tagging, whether or not the tree was
            // refreshed.
            if (_vm.SelectedItem?.NodeType == NodeType.SearchItem)
            {
                await InternalOnSelectionChangedAsync();
            }
        });
    }

    private void OnAlbumCollectionChanged(AlbumCollectionChangedEvent data)
    {
        _tracksPage.AlbumCollectionChanged(data.AlbumId);
    }

    private void OnAlbumCollectionChangedUpdatedIdOnly(AlbumCollectionChangedUpdatedIdOnlyEvent data)
    {
        _tracksPage.AlbumCollectionChangedUpdateIdOnly(data.AlbumId);
    }

    private async Task OnFilesAdded(FilesAddedEvent data)
    {
        Log.Warning("OnFilesAdded (NewME(0))");
        HeliumGlobal.Instance.HasQueuedMeRefresh = false;
        // Unlike the deletion handlers, added files trigger a hard tree refresh. The warning log
        // lines mark each step in order.
        await _vm.RefreshAsync(true);
        Log.Warning("OnFilesAdded (NewME(1))");
        await _vm.UpdateTrackListAsync(_vm.SelectedItem);
        Log.Warning("OnFilesAdded (NewME(2))");
        GeneralAppHelpers.InvokeOnUiThread(() =>
        {
            _tracksPage.UpdateItemSource(_vm.Tracks);
            _tracksPage.AlbumsRoot.RestoreSelectedAlbum();
        });
        Log.Warning("OnFilesAdded (NewME(3))");
    }

    private void OnAlbumCollectionsChanged(AlbumCollectionsChangedEvent data)
    {
        _tracksPage.AlbumsRoot.AlbumCollectionsChanged();
    }

    private async Task OnFilesRenamed(FilesRenamedEvent data)
    {
        // The tracklist is emptied before the refresh, so entries pointing at the old file names
        // are gone until the list is reloaded.
        _tracksPage.UpdateItemSource(null);
        await _vm.RefreshAsync(false);
    }

    private async Task OnArtistNameChanged(ArtistNameChangedEvent data)
    {
        await _vm.RefreshAsync(false);
    }

    private async Task OnAlbumNameChanged(AlbumNameChangedEvent data)
    {
        await _vm.RefreshAsync(false);
    }

    private async Task OnTracksRemoved(TracksRemovedEvent data)
    {
        HeliumGlobal.Instance.HasQueuedMeRefresh = false;
        await _vm.RefreshAsync(false);
        await _vm.UpdateTrackListAsync(_vm.SelectedItem);
        GeneralAppHelpers.InvokeOnUiThread(() =>
        {
            _tracksPage.UpdateItemSource(_vm.Tracks);
            _tracksPage.AlbumsRoot.RestoreSelectedAlbum();
        });
    }

    private void OnQuickTagEditorChanged(QuickTagEditorChangedEvent data)
    {
        if (GlobalViewStates.ActiveViewType != ViewTypes.MusicExplorer)
        {
            ToggleQuickTagEditor(false);
        }
    }

    private void OnQuickTagEditorResized(QuickTagEditorResizedEvent data)
    {
        if (GlobalViewStates.ActiveViewType != ViewTypes.MusicExplorer)
        {
            _tracksPage.QtColumnDef.Width = new GridLength(HeliumGlobal.Instance.MyComputerQtWidth);
        }
    }

    private void OnQuickTagEditorTemplateChanged(QuickTagEditorTemplateChangedEvent data)
    {
        _tracksPage.QuickTagUserControl.Populate();
    }

    /// <summary>
    /// Returns true for selected node types other than artist, album and playlist nodes, such as
    /// folders, library and search nodes, favourites and recents, web radio, My Computer and device
    /// nodes. For example, with Library selected, a PlaylistDeletedEvent sets AvoidRefresh and the
    /// next ReselectPath returns at once. With a playlist item selected it stays false, so
    /// ReselectPath clears the list and reselects a fallback path. No selection returns false.
    /// </summary>
    private bool CanAvoidRefresh()
    {
        var node = (MusicExplorerNodeItem)MusicExplorer.SelectedItem;
        if (node == null)
        {
            return false;
        }
        switch (node.NodeType)
        {
            case NodeType.Folder:
            case NodeType.FavouriteRoot:
            case NodeType.FavouriteArtistsRoot:
            case NodeType.FavouriteAlbumsRoot:
            case NodeType.RecentlyAdded:
            case NodeType.RecentlyModified:
            case NodeType.RecentlyPlayed:
            case NodeType.MostPlayed:
            case NodeType.NeverPlayed:
            case NodeType.TopRated:
            case NodeType.Unrated:
            case NodeType.Compilations:
            case NodeType.DuplicatesRootX:
            case NodeType.Library:
            case NodeType.UnavailableItemsRoot:
            case NodeType.SearchItem:
            case NodeType.WRRoot:
            case NodeType.WRitem:
            case NodeType.WebRadioGenre:
            case NodeType.MyComputerRoot:
            case NodeType.MyComputerDrive:
            case NodeType.MyComputerFolder:
            case NodeType.MyComputerFavourites:
            case NodeType.MyComputerSpecialFolder:
            case NodeType.DevicesRoot:
            case NodeType.DeviceItem:
                return true;
            default:
                return false;
        }
    }
}
