/*
 * Holds the music explorer's tree nodes, the selected node and that node's tracks for the view to
 * bind. Populate fills the saved root list with defaults on first use, then calls ReinitTree,
 * which rebuilds the visible roots inside the same Items collection. RefreshAsync records which
 * paths were loaded and expanded and can rebuild the roots. It then reloads those branches by path
 * and gives the old selection, with its neighbours' paths, to ReselectPathAction so the view can
 * reselect. UpdateTrackListAsync picks a track source for each node type and replaces Tracks,
 * sorted as the track view sorts. The tree's folder keys call the three folder actions that the
 * view sets.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Linq.Dynamic.Core;
using Helium.Abstractions.Interfaces;
using Helium.App.Classes;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Models;
using Helium.App.Models.Classes;
using Helium.App.Models.Types;
using Helium.App.Types;
using Helium.Business;
using Helium.Models;
using Telerik.Windows.Controls;

namespace Helium.App.UserControls.Views;

/// <summary>
/// The music explorer's tree (its roots from NewMusicExplorerSettings, children loaded on demand by NodeBuilder),
/// the selected node and the tracks behind it.
/// </summary>
public class NewMEViewModel : ViewModelBase
{
    /// <summary>
    /// ReinitTree clears and refills this same instance instead of replacing it, so the tree stays
    /// bound to it.
    /// </summary>
    private ObservableCollection<MusicExplorerNodeItem> _items = new ObservableCollection<MusicExplorerNodeItem>();
    private ObservableCollection<HeliumTrack> _tracks = new ObservableCollection<HeliumTrack>();
    private MusicExplorerNodeItem _selectedItem;

    /// <summary>Raised by the tree's F2 / Ctrl+C / Delete shortcuts on a folder node.</summary>
    public Action RenameFolderAction { get; set; }

    public Action CopyFolderAction { get; set; }

    public Action DeleteFolderAction { get; set; }

    /// <summary>Called after a refresh with the path of the selected node and of its previous and next sibling.</summary>
    public Action<string, string, string> ReselectPathAction { get; set; }

    public ObservableCollection<MusicExplorerNodeItem> Items
    {
        get => _items;
        set
        {
            _items = value;
            OnPropertyChanged(() => Items);
        }
    }

    public MusicExplorerNodeItem SelectedItem
    {
        get => _selectedItem;
        set
        {
            _selectedItem = value;
            OnPropertyChanged(() => SelectedItem);
        }
    }

    public ObservableCollection<HeliumTrack> Tracks
    {
        get => _tracks;
        set
        {
            _tracks = value;
            OnPropertyChanged(() => Tracks);
        }
    }

    /// <summary>Builds the roots; the first time (no saved layout) with the default set of roots.</summary>
    public void Populate()
    {
        var settings = NewMusicExplorerSettings.Instance;
        // An empty root list counts as the first run: the defaults are added and saved at once, so
        // later runs read the saved layout.
        if (settings.RootNodes.Count == 0)
        {
            settings.RootNodes.AddRange(DefaultRootNodes());
            NewMusicExplorerSettings.SaveSettings();
        }
        ReinitTree();
    }

    /// <summary>Builds the visible roots again (in the same collection, which the tree shows).</summary>
    public void ReinitTree()
    {
        // Clearing in place, rather than assigning a new collection, keeps the tree bound to the
        // same Items instance.
        Items.Clear();
        // Hidden roots stay in the settings but get no node; each visible root becomes a level-0
        // node whose children are loaded later.
        foreach (var root in NewMusicExplorerSettings.Instance.RootNodes.Where(x => x.IsVisible))
        {
            Items.Add(new MusicExplorerNodeItem
            {
                NodeType = root.NodeType,
                IsRoot = true,
                Level = 0,
                Title = RootTitle(root.NodeType),
            });
        }
    }

    /// <summary>
    /// Reads the loaded branches again, keeping what was expanded, and hands the selected path (and its siblings',
    /// should it be gone) to ReselectPathAction. A hard refresh builds the roots again first.
    /// </summary>
    public async Task RefreshAsync(bool hard)
    {
        // Paths are captured before any reload, since matching after a reload works by path. The
        // neighbours' paths let the view fall back to a sibling if the selected path is gone.
        var path = NodeHelper.FullPath(SelectedItem);
        string prev = null;
        string next = null;
        if (SelectedItem != null)
        {
            // A root has no parent, so its siblings are the roots themselves. Example: the
            // selection is child 2 of five (index 2), so prev is index 1 and next is index 3. For
            // the last child, index equals Count - 1 and next stays null.
            var siblings = SelectedItem.Parent?.Children ?? Items;
            var index = siblings.IndexOf(SelectedItem);
            if (index > 0)
            {
                prev = NodeHelper.FullPath(siblings[index - 1]);
            }
            if (index >= 0 && index < siblings.Count - 1)
            {
                next = NodeHelper.FullPath(siblings[index + 1]);
            }
        }
        var loaded = new HashSet<string>();
        var expanded = new HashSet<string>();
        // State is collected before a hard refresh so that it survives ReinitTree, which builds
        // new roots with no children.
        CollectState(Items, loaded, expanded);
        if (hard)
        {
            ReinitTree();
        }
        // ReloadAsync matches nodes by full path, so freshly rebuilt roots pick up the loaded and
        // expanded state recorded from the old ones.
        await ReloadAsync(Items, loaded, expanded);
        ReselectPathAction?.Invoke(path, prev, next);
    }

    /// <summary>Reads the children of <paramref name="node"/> again (after a playlist was added under it).</summary>
    public async Task HardRefreshAsync(MusicExplorerNodeItem node)
    {
        // For a playlist item with a parent, the parent is reloaded and expanded, so the new entry
        // shows among its siblings; any other node reloads and expands itself.
        var target = node.NodeType == NodeType.PLSItem && node.Parent != null ? node.Parent : node;
        await target.ReloadChildrenAsync(CancellationToken.None);
        target.IsExpanded = true;
    }

    /// <summary>
    /// A node whose Children is null counts as never loaded and is skipped with everything below
    /// it. Each loaded node's path goes into loaded, and also into expanded if it is open.
    /// </summary>
    private static void CollectState(IEnumerable<MusicExplorerNodeItem> nodes, HashSet<string> loaded, HashSet<string> expanded)
    {
        foreach (var node in nodes)
        {
            if (node.Children == null)
            {
                continue;
            }
            var path = NodeHelper.FullPath(node);
            loaded.Add(path);
            if (node.IsExpanded)
            {
                expanded.Add(path);
            }
            CollectState(node.Children, loaded, expanded);
        }
    }

    private static async Task ReloadAsync(IEnumerable<MusicExplorerNodeItem> nodes, HashSet<string> loaded, HashSet<string> expanded)
    {
        // A snapshot of the level is iterated, so changes to the collection during the awaits
        // cannot break the enumeration. Only paths recorded as loaded are read again.
        foreach (var node in nodes.ToList())
        {
            var path = NodeHelper.FullPath(node);
            if (!loaded.Contains(path))
            {
                continue;
            }
            await node.ReloadChildrenAsync(CancellationToken.None);
            // Expansion is restored after the reload, so an expanded node opens on its new
            // children; then the walk goes down into those children.
            node.IsExpanded = expanded.Contains(path);
            await ReloadAsync(node.Children, loaded, expanded);
        }
    }

    /// <summary>Fills Tracks with the tracks of <paramref name="node"/>, sorted as the track view is.</summary>
    public async Task UpdateTrackListAsync(MusicExplorerNodeItem node)
    {
        // A null node leaves Tracks unchanged.
        if (node == null)
        {
            return;
        }
        IEnumerable<HeliumTrack> data;
        // The filtered library tracks are the base for the favourite, album, collection and volume
        // cases.
        var tracks = NodeFilter.TracksFiltered;
        switch (node.NodeType)
        {
            case NodeType.Folder:
                data = NodeBuilder.GetFolderTracks(node.Path);
                break;
            // Playlist tracks keep the order the playlist business returns: this case sets Tracks
            // and returns before the sort below.
            case NodeType.PLSItem:
                data = await ServiceLocator.Instance.PlaylistBusiness.GetTracksForPlaylistAsync(node.Id);
                Tracks = new ObservableCollection<HeliumTrack>(data);
                return;
            case NodeType.FavouriteTracksRoot:
                data = tracks.Where(x => x.IsFavourite);
                break;
            case NodeType.FavouriteAlbumsRoot:
                // A hash set of favourite album ids makes each track's membership test a single
                // lookup.
                var albumIds = new HashSet<int>(ServiceLocator.Instance.AlbumCache.Data.Values.Where(x => x.IsFavourite).Select(x => x.AlbumId));
                data = tracks.Where(x => albumIds.Contains(x.AlbumId));
                break;
            case NodeType.FavouriteArtistsRoot:
                var detailIds = await GeneralBusiness.GeneralBusinessFactory(ServiceLocator.Instance.Resolve<IConnectionProps>(), ServiceLocator.Instance.Log)
                    .GetDetailIdsFromArtistFavouritesAsync();
                data = tracks.Where(x => detailIds.Contains(x.DetailId));
                break;
            case NodeType.AlbumCollection:
                var collectionAlbums = await ServiceLocator.Instance.AlbumViewBusiness.AlbumsInCollectionAsync(node.Id);
                var collectionIds = new HashSet<int>(collectionAlbums.Select(x => x.AlbumId));
                data = tracks.Where(x => collectionIds.Contains(x.AlbumId));
                break;
            case NodeType.Volume:
                // The volume filter gives ids that are matched against each track's DetailId, not
                // its AlbumId.
                var volumeIds = NodeFilter.FilteredVolumeIds(node.Id.ToString());
                data = tracks.Where(x => volumeIds.Contains(x.DetailId));
                break;
            case NodeType.PlayingHistoryYear:
                // The play-history queries run on the thread pool, so the UI thread stays free
                // while they run.
                data = await Task.Run(() => NodeBuilder.GetPlayedYearTracks(node));
                break;
            case NodeType.PlayingHistoryMonth:
                data = await Task.Run(() => NodeBuilder.GetPlayedMonthTracks(node));
                break;
            case NodeType.PlayingHistoryDay:
                data = await Task.Run(() => NodeBuilder.GetPlayedDayTracks(node));
                break;
            default:
                // Roots and the nodes of the other kinds (web radio, playlist folders, disk folders) list no tracks
                // of their own; a node of a root's structure lists the tracks its titles match.
                data = node.IsRoot || !IsStructureNode(node) ? Enumerable.Empty<HeliumTrack>() : await Task.Run(() => NodeBuilder.GetTracksByWhereStatement(node));
                break;
        }
        // GetSortingLinq gives a Dynamic LINQ ordering string. When it is empty, the tracks keep
        // the order their source gave.
        var orderBy = ServiceLocator.Instance.TrackViewBusiness.GetSortingLinq(true);
        Tracks = string.IsNullOrEmpty(orderBy)
            ? new ObservableCollection<HeliumTrack>(data)
            : new ObservableCollection<HeliumTrack>(data.AsQueryable().OrderBy(orderBy));
    }

    /// <summary>
    /// Walks up to the node's root and looks up that root's saved settings. A node counts as a
    /// structure node only if that root's Childs list has more than one entry. Example: the default
    /// Artists root lists four types, so its nodes qualify; Favourites lists only itself, so its
    /// nodes do not.
    /// </summary>
    private static bool IsStructureNode(MusicExplorerNodeItem node)
    {
        var root = node;
        while (root.Parent != null)
        {
            root = root.Parent;
        }
        var childs = NewMusicExplorerSettings.Instance.RootNodes.FirstOrDefault(x => x.NodeType == root.NodeType)?.Childs;
        return childs != null && childs.Count > 1;
    }

    /// <summary>Remembers the tree's layout (the roots and their child levels).</summary>
    public void SaveState()
    {
        NewMusicExplorerSettings.SaveSettings();
    }

    /// <summary>F2 renames, Ctrl+C copies and Delete removes the selected folder.</summary>
    public void BindShortcuts(RadTreeView treeView)
    {
        // Clearing first means that calling this again replaces the bindings instead of stacking
        // duplicates.
        treeView.InputBindings.Clear();
        // Each key only invokes the action the view assigned; if the action is unset, the key does
        // nothing.
        treeView.InputBindings.Add(new KeyBinding(new DelegateCommand(_ => RenameFolderAction?.Invoke()), Key.F2, ModifierKeys.None));
        treeView.InputBindings.Add(new KeyBinding(new DelegateCommand(_ => CopyFolderAction?.Invoke()), Key.C, ModifierKeys.Control));
        treeView.InputBindings.Add(new KeyBinding(new DelegateCommand(_ => DeleteFolderAction?.Invoke()), Key.Delete, ModifierKeys.None));
    }

    /// <summary>
    /// The roots' titles are the first part of the paths the explorer browses to ("Artists|B|Bach",
    /// "Release years|1980-1989|1987", "Library|D:|Music").
    /// </summary>
    private static string RootTitle(NodeType type)
    {
        // Types without a fixed title use the translated string keyed by the enum member's name.
        switch (type)
        {
            case NodeType.Library:
                return "Library";
            case NodeType.ArtistRoot:
                return "Artists";
            case NodeType.AlbumArtistRoot:
                return "Album artists";
            case NodeType.AlbumRoot:
                return "Releases";
            case NodeType.TitleRoot:
                return "Titles";
            case NodeType.GenreRoot:
                return "Genres";
            case NodeType.RelYearRoot:
                return "Release years";
            case NodeType.RecYearRoot:
                return "Recording years";
            case NodeType.LabelsRoot:
                return "Labels";
            case NodeType.SeriesRoot:
                return "Series";
            case NodeType.PLSRoot:
                return "Playlists";
            case NodeType.WRRoot:
                return "Web radio";
            case NodeType.MyComputerRoot:
                return "My computer";
            case NodeType.FavouriteRoot:
                return "Favourites";
            default:
                return TranslationHelper.GetString(type.ToString());
        }
    }

    /// <summary>
    /// The first type becomes the root's NodeType, and the whole list becomes its Childs. So
    /// Root(NodeType.Library) gives a one-entry list, and Root(ArtistRoot, ArtistFirstLetter,
    /// Artist, Album) gives Artists with three child levels.
    /// </summary>
    private static MusicExplorerRootItem Root(params NodeType[] childs) => new MusicExplorerRootItem
    {
        NodeType = childs[0],
        IsVisible = true,
        Childs = childs.ToList(),
    };

    /// <summary>The roots shown before the user customizes them.</summary>
    private static IEnumerable<MusicExplorerRootItem> DefaultRootNodes() => new[]
    {
        Root(NodeType.Library),
        Root(NodeType.ArtistRoot, NodeType.ArtistFirstLetter, NodeType.Artist, NodeType.Album),
        Root(NodeType.AlbumArtistRoot, NodeType.AlbumArtistFirstLetter, NodeType.AlbumArtist, NodeType.Album),
        Root(NodeType.AlbumRoot, NodeType.AlbumFirstLetter, NodeType.Album),
        Root(NodeType.TitleRoot, NodeType.TitleFirstLetter, NodeType.Title),
        Root(NodeType.GenreRoot, NodeType.GenreFirstLetter, NodeType.Genre, NodeType.Artist),
        Root(NodeType.RelYearRoot, NodeType.RelYearDecade, NodeType.RelYear),
        Root(NodeType.RecYearRoot, NodeType.RecYearDecade, NodeType.RecYear),
        Root(NodeType.LabelsRoot, NodeType.Label),
        Root(NodeType.SeriesRoot, NodeType.PartOfSeries),
        Root(NodeType.RatingRoot, NodeType.Rating),
        Root(NodeType.MoodRoot, NodeType.Mood),
        Root(NodeType.FavouriteRoot),
        Root(NodeType.AlbumCollectionRoot),
        Root(NodeType.LibraryVolumeRoot),
        Root(NodeType.PlayingHistoryRoot),
        Root(NodeType.PLSRoot),
        Root(NodeType.WRRoot),
        Root(NodeType.MyComputerRoot),
    };
}
