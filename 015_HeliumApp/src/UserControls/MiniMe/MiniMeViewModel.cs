/*
 * Drives a tree of music-library nodes and, when a node is selected, fills a track, album or
 * artist list mostly from in-memory caches. PopulateSync puts the fixed root nodes into Items, and
 * the tree's load-on-demand, item-prepared and selection-changed events arrive through the three
 * commands. A selection passes through HandleSelection, which uses Mode to pick which list to
 * rebuild and then notifies SelectionChangedAction. The album and artist lists are built from the
 * Tracks list that UpdateTrackListAsync leaves behind, so the track step always runs first. Each
 * list is replaced by a freshly built collection rather than edited in place.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Helium.Abstractions.Interfaces;
using Helium.App.Classes;
using Helium.App.Dal.Interfaces;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Models;
using Helium.App.Models.Types;
using Helium.App.Types;
using Helium.Business;
using Helium.Business.Interfaces;
using Helium.Core.Utils;
using Telerik.Windows;
using Telerik.Windows.Controls;
using Helium.Models;

namespace Helium.App.UserControls.MiniMe;

/// <summary>
/// View model behind the mini explorer tree; it holds the tree nodes plus the three result lists
/// derived from the selected node.
/// </summary>
public class MiniMeViewModel : ViewModelBase
{
    /// <summary>
    /// Backing store for Items; PopulateSync adds to it directly, so those additions are reported
    /// by the collection itself rather than by OnPropertyChanged.
    /// </summary>
    private ObservableCollection<MusicExplorerNodeItem> _items;
    private readonly IHeliumTracksCache _heliumTracksCache;
    private readonly IHeliumAlbumCache _heliumAlbumCache;

    /// <summary>
    /// Called after the list for the current Mode has been rebuilt, with the type of the selected
    /// node.
    /// </summary>
    public Action<NodeType> SelectionChangedAction { get; set; }
    
    public ObservableCollection<MusicExplorerNodeItem> Items
    {
        get => _items;
        set
        {
            _items = value;
            // Raised only when the whole collection is swapped; adding or removing nodes does not
            // pass through here.
            OnPropertyChanged(() => Items);
        }
    }

    /// <summary>
    /// Replaced as a whole by the update methods below, which assign a new collection instead of
    /// clearing this one.
    /// </summary>
    public ObservableCollection<HeliumTrack> Tracks { get; set; } = [];
    public ObservableCollection<HeliumAlbum> Albums { get; set; } = [];
    public ObservableCollection<HeliumArtist> Artists { get; set; } = [];

    public ICommand LoadOnDemandCommand { get; set; }
    public ICommand ItemPreparedCommand { get; set; }
    public ICommand SelectionChangedCommand { get; set; }

    /// <summary>
    /// Decides which list HandleSelection rebuilds; a value outside the three handled cases
    /// rebuilds none but still invokes SelectionChangedAction.
    /// </summary>
    public MiniMeModes Mode { get; set; }

    /// <summary>
    /// Read only by PopulateSync, so these flags must be set before it is called to have any
    /// effect.
    /// </summary>
    public bool ShowSelectedAlbums { get; set; }
    public bool ShowSelectedArtists { get; set; }
    public bool ShowSelectedTracks { get; set; }
    
    /// <summary>
    /// The caches are resolved from ServiceLocator here, so they must be registered before this
    /// view model is created.
    /// </summary>
    public MiniMeViewModel()
    {
        LoadOnDemandCommand = new DelegateCommand(On_LoadOnDemandCommand);
        ItemPreparedCommand = new DelegateCommand(On_ItemPreparedCommand);
        SelectionChangedCommand = new DelegateCommand(On_SelectionChanged);

        _items = new ObservableCollection<MusicExplorerNodeItem>();
        _heliumTracksCache = ServiceLocator.Instance.TracksCache;
        _heliumAlbumCache = ServiceLocator.Instance.AlbumCache;
    }

    /// <summary>
    /// Appends nine fixed root nodes, then one more for each Show flag that is true, so with all
    /// three flags set Items gets twelve roots; it never clears Items, so a second call adds every
    /// root again.
    /// </summary>
    public void PopulateSync()
    {
        // Only this root starts with a non-null, empty Children list, so on expand it skips
        // ReloadChildrenAsync; the other roots start with null Children and load them on first
        // expand.
        var itemEl = new MusicExplorerNodeItem
        {
            NodeType = NodeType.EntireLibrary, IsRoot = true, Title = TranslationHelper.GetString("EntireLibrary"),
            Children = []
        };

        _items.Add(itemEl);
        
        itemEl = new MusicExplorerNodeItem {NodeType = NodeType.Library, IsRoot = true, Title = TranslationHelper.GetString("Library")};
        _items.Add(itemEl);        

        itemEl = new MusicExplorerNodeItem {NodeType = NodeType.ArtistsRoot, IsRoot = true, Title = TranslationHelper.GetString("Artists")};
        _items.Add(itemEl);

        itemEl = new MusicExplorerNodeItem { NodeType = NodeType.AlbumArtistsRoot, IsRoot = true, Title = TranslationHelper.GetString("AlbumArtists") };
        _items.Add(itemEl);

        itemEl = new MusicExplorerNodeItem {NodeType = NodeType.AlbumsRoot, IsRoot = true, Title = TranslationHelper.GetString("Albums")};
        _items.Add(itemEl);

        itemEl = new MusicExplorerNodeItem {NodeType = NodeType.TrackTitlesRoot, IsRoot = true, Title = TranslationHelper.GetString("Titles")};
        _items.Add(itemEl);

        itemEl = new MusicExplorerNodeItem {NodeType = NodeType.ReleaseYearsRoot, IsRoot = true, Title = TranslationHelper.GetString("ReleaseYears")};
        _items.Add(itemEl);

        itemEl = new MusicExplorerNodeItem {NodeType = NodeType.YearsRoot, IsRoot = true, Title = TranslationHelper.GetString("RecordingYears")};
        _items.Add(itemEl);

        itemEl = new MusicExplorerNodeItem {NodeType = NodeType.FavoritesRoot, IsRoot = true, Title = TranslationHelper.GetString("Favourites")};
        _items.Add(itemEl);        

        if (ShowSelectedAlbums)
        {
            itemEl = new MusicExplorerNodeItem {NodeType = NodeType.SelectedAlbums, IsRoot = true, Title = TranslationHelper.GetString("SelectedAlbums")};
            _items.Add(itemEl);            
        }

        if (ShowSelectedArtists)
        {
            itemEl = new MusicExplorerNodeItem {NodeType = NodeType.SelectedArtists, IsRoot = true, Title = TranslationHelper.GetString("SelectedArtists")};
            _items.Add(itemEl);            
        }

        if (ShowSelectedTracks)
        {
            itemEl = new MusicExplorerNodeItem {NodeType = NodeType.SelectedTracks, IsRoot = true, Title = TranslationHelper.GetString("SelectedTracks")};
            _items.Add(itemEl);            
        }
    }
    
    /// <summary>
    /// As an async void handler, exceptions thrown after the await cannot be caught by the
    /// command's caller.
    /// </summary>
    private async void On_LoadOnDemandCommand(object obj)
    {
        var e = obj as RadRoutedEventArgs;

        // Marked handled before the checks, so the tree's own load-on-demand handling is
        // suppressed even when nothing is loaded here.
        e.Handled = true;
        
        var expandedItem = e.OriginalSource as RadTreeViewItem;

        if (expandedItem == null)
        {                
            return;
        }

        var item = expandedItem.Item as MusicExplorerNodeItem;

        if (item == null)
            return;

        
        // Null Children means the node was never loaded; once loaded, load-on-demand is turned off
        // so expanding again does not reload.
        if (item.Children == null)
        {
            await item.ReloadChildrenAsync();
            expandedItem.IsLoadOnDemandEnabled = false;
        }
        else if (!item.HasChildren)
        {
            expandedItem.IsLoadOnDemandEnabled = false;
        }
    }

    private void On_ItemPreparedCommand(object obj)
    {
        var evt = obj as RadTreeViewItemPreparedEventArgs;

        if (evt != null)
        {
            var item = evt.PreparedItem.Item as MusicExplorerNodeItem;

            // The icon depends on both the node and its depth in the tree, passed as the prepared
            // item's Level.
            NodeIconManager.AssignIcon(evt, item, evt.PreparedItem.Level);
        }
    }

    private async void On_SelectionChanged(object obj)
    {
        var selectionChangedEventArgs = obj as SelectionChangedEventArgs;

        // Only the first newly selected item is used; deselections with no added items do nothing.
        if (selectionChangedEventArgs != null && selectionChangedEventArgs.AddedItems.Count > 0)
        {
            var item = selectionChangedEventArgs.AddedItems[0] as MusicExplorerNodeItem;

            await HandleSelection(item);
        }
    }

    /// <summary>
    /// A null item is ignored completely, so the callback only fires for a real node.
    /// </summary>
    public async Task HandleSelection(MusicExplorerNodeItem item)
    {
        if (item != null)
        {
            switch (Mode)
            {
                case MiniMeModes.Tracks:
                    await UpdateTrackListAsync(item);
                    break;
                case MiniMeModes.Albums:
                    await UpdateAlbumListAsync(item);
                    break;
                case MiniMeModes.Artists:
                    await UpdateArtistListAsync(item);
                    break;
            }

            SelectionChangedAction?.Invoke(item.NodeType);
        }
    }

    /// <summary>
    /// Builds a track sequence for the node's type, then sorts it if a sort order applies and
    /// replaces Tracks; when selection stays null, Tracks is left unchanged.
    /// </summary>
    public async Task UpdateTrackListAsync(MusicExplorerNodeItem node)
    {
        if (node == null)
            return;

        IEnumerable<HeliumTrack> selection = null;


        switch (node.NodeType)
        {
            case NodeType.EntireLibrary:
                // Takes every cached track, without the NodeFilter filter the date branches use.
                selection = _heliumTracksCache.Data.Values;
                break;

            // Hier wollen wie die Tracks eines Artists, Albums etc. haben, daher leeren wir die Trackliste
            case NodeType.ArtistsRoot:
            case NodeType.AlbumsRoot:
            case NodeType.TrackTitlesRoot:
            case NodeType.YearsRoot:
            case NodeType.ReleaseYearsRoot:
            case NodeType.GenresRoot:
            case NodeType.SearchRoot:
            case NodeType.Library:
            case NodeType.PlaylistsRootNode:
            case NodeType.FavoritesRoot:
            case NodeType.AlbumArtistsRoot:
            case NodeType.ArtistsByInitial:
            case NodeType.AlbumsByInitial:
            case NodeType.CollectionsRoot:
            case NodeType.ReleaseYear:
            case NodeType.ReleaseYearStatic:
            case NodeType.ReleaseYearStaticDetailedMonth:
            case NodeType.ReleaseYearStaticDetailedMonthDetailedDay:
            case NodeType.AddedDatesRoot:
            case NodeType.AddedDateStatic:
            case NodeType.AddedDateStaticDetailedMonth:
            case NodeType.AddedDateStaticDetailedMonthDetailedDay:
            case NodeType.FilesystemRootNode:
                // Grouping and root nodes show no tracks: Tracks is emptied here and selection
                // stays null, so the sorting step below is skipped.
                Tracks = [];
                break;

            // A track matches when its path equals the node path or begins with the node path plus
            // a backslash, compared case-insensitively. With node path D:\Music\Rock,
            // D:\Music\Rock\a.mp3 matches, while D:\Music\Rockabilly\b.mp3 passes the first prefix
            // test but fails the backslash test.
            case NodeType.FilesystemNonRootNode:
                var tmp = new List<HeliumTrack>();

                foreach (var trackFilesystem in _heliumTracksCache.Data.Values)
                {
                    if (trackFilesystem.Path.StartsWith(node.Path, StringComparison.CurrentCultureIgnoreCase))
                    {
                        // In das root gehen (\\)
                        if (trackFilesystem.Path.Length == node.Path.Length)
                        {
                            tmp.Add(trackFilesystem);
                        }
                        else // In die Unterordner gehen
                        {
                            var path = node.Path + "\\";

                            if (trackFilesystem.Path.StartsWith(path, StringComparison.CurrentCultureIgnoreCase))
                            {
                                tmp.Add(trackFilesystem);
                            }
                        }
                    }
                }

                selection = tmp;
                break;

            // Date nodes keep their part of the date in Id and read the rest from ancestors. A Day
            // node with Id 14 whose parent has Id 3 keeps tracks last modified on day 14 of month
            // 3 in the year given by the grandparent's Id. These queries are lazy and run during
            // the copy below.
            case NodeType.Year:
                selection = NodeFilter.TracksFiltered.Where(x => x.LastModified.Year == node.Id);
                break;

            case NodeType.Month:
                var year = node.Parent.Id;
                selection = NodeFilter.TracksFiltered.Where(x => x.LastModified.Year == year && x.LastModified.Month == node.Id);
                break;

            case NodeType.Day:
                year = node.Parent.Parent.Id;
                var month = node.Parent.Id;
                selection = NodeFilter.TracksFiltered.Where(x => x.LastModified.Year == year && x.LastModified.Month == month && x.LastModified.Day == node.Id);
                break;
            
            // Same year, month and day pattern as above, but on the date a track was added rather
            // than its last-modified date.
            case NodeType.AddedDate:
                selection = NodeFilter.TracksFiltered.Where(x => x.AddedDate.Year == node.Id);
                break;

            case NodeType.AddedDateDetailedMonth:
                var aYear1 = node.Parent.Id;
                selection = NodeFilter.TracksFiltered.Where(x => x.AddedDate.Year == aYear1 && x.AddedDate.Month == node.Id);
                break;

            case NodeType.AddedDateDetailedDay:
                var aYear2 = node.Parent.Parent.Id;
                var aMonth1 = node.Parent.Id;
                selection = NodeFilter.TracksFiltered.Where(x => x.AddedDate.Year == aYear2 && x.AddedDate.Month == aMonth1 && x.AddedDate.Day == node.Id);
                break;

            // Played-date nodes are resolved entirely by NodeBuilder.
            case NodeType.PlayedYears:
                selection = NodeBuilder.GetPlayedYearTracks(node);
                break;

            case NodeType.PlayedMonths:
                selection = NodeBuilder.GetPlayedMonthTracks(node);
                break;

            case NodeType.PlayedDays:
                selection = NodeBuilder.GetPlayedDayTracks(node);
                break;

            case NodeType.CollectionDetailRoot:
                // Collects the collection's album ids, then keeps cached tracks on those albums.
                var albums = await ServiceLocator.Instance.AlbumViewBusiness.AlbumsInCollectionAsync(node.Id);

                var albumIds = albums.Select(x => x.AlbumId);

                selection = _heliumTracksCache.Data.Values.Where(x => albumIds.Contains(x.AlbumId));
                break;

            case NodeType.FavoriteAlbums:
                // Favourite albums come from the album cache flag, and their tracks from the full
                // track cache.
                var albumIds1 = _heliumAlbumCache.Data.Values.Where(x => x.IsFavourite).Select(x => x.AlbumId);

                selection = _heliumTracksCache.Data.Values.Where(x => albumIds1.Contains(x.AlbumId));
                break;

            case NodeType.FavoriteArtists:
                // Favourite artists are fetched as detail ids, and only tracks passing NodeFilter
                // are matched against them.
                var generalBusiness = GeneralBusiness.GeneralBusinessFactory(ServiceLocator.Instance.Resolve<IConnectionProps>(), ServiceLocator.Instance.Log, ServiceLocator.Instance.Resolve<IFromGenerator>());
                var ids = await generalBusiness.GetDetailIdsFromArtistFavouritesAsync();

                selection = NodeFilter.TracksFiltered.Where(x => ids.Contains(x.DetailId));
                break;
            
            case NodeType.FavoriteTracks:
                selection = _heliumTracksCache.Data.Values.Where(x => x.IsFavourite);
                break;

            // Finds the artist whose sort-order name or display name, depending on UseSortOrder,
            // matches the node title case-insensitively; the first match wins, and -1 marks no
            // match.
            case NodeType.Artist:
            {
                var artistCache = ServiceLocator.Instance.ArtistCache;
                var albumArtistMapperCache = ServiceLocator.Instance.AlbumArtistMapperCache;
                
                var artistId = -1;

                if (HeliumGlobal.Instance.UseSortOrder)
                {
                    var tmpArtist = artistCache.Data.Values.FirstOrDefault(x => x.ArtistSortOrder.Equals(node.Title, StringComparison.CurrentCultureIgnoreCase));
                    if (tmpArtist != null)
                    {
                        artistId = tmpArtist.ArtistId;
                    }
                }
                else
                {
                    var tmpArtist = artistCache.Data.Values.FirstOrDefault(x => x.ArtistName.Equals(node.Title, StringComparison.CurrentCultureIgnoreCase));
                    if (tmpArtist != null)
                    {
                        artistId = tmpArtist.ArtistId;
                    }
                }

                var foundAlbumIds = new HashSet<int>();

                if (artistId != -1)
                {
                    // Each mapper key is used as an album id whose value lists artist ids; every
                    // album listing this artist is collected.
                    foreach (var currentAA in albumArtistMapperCache.AlbumArtistMapper.Keys)
                    {
                        if (albumArtistMapperCache.AlbumArtistMapper[currentAA].Contains(artistId))
                        {
                            foundAlbumIds.Add(currentAA);
                        }
                    }

                    selection = NodeFilter.TracksFiltered.Where(x => foundAlbumIds.Contains(x.AlbumId));
                }
                else
                {
                    // An unmatched artist gives a non-null empty selection, so Tracks becomes
                    // empty rather than keeping the previous list.
                    selection = Array.Empty<HeliumTrack>();
                }
            }
                break;

            default:
                // Any other node type is resolved by NodeBuilder from the node itself.
                selection = NodeBuilder.GetTracksByWhereStatement(node);
                break;
        }

        if (selection != null)
        {
            // The sort order comes as a string for OrderByHelper; an empty string, or a Workload
            // node, keeps the selection's own order.
            var orderByStr = ServiceLocator.Instance.TrackViewBusiness.GetSortingLinq(true);

            if (!string.IsNullOrEmpty(orderByStr) && node.NodeType != NodeType.Workload)
            {
                var tmp = new ObservableCollection<HeliumTrack>();

                    // Lazy queries built above are enumerated here, so cache and filter contents
                    // are read at this point.
                    foreach (var t in OrderByHelper.OrderBy(selection, orderByStr))
                    {
                        var track = t;
                        tmp.Add(track);
                    }

                    Tracks = tmp;
                }
                else
                {
                    var tmp = new ObservableCollection<HeliumTrack>();

                    foreach (var t in selection)
                    {
                        var track = t;
                        tmp.Add(track);
                    }

                    Tracks = tmp;
                }
            }
        }

    /// <summary>
    /// Relies on the Tracks list from UpdateTrackListAsync, so for grouping nodes the album list
    /// ends up empty.
    /// </summary>
    public async Task UpdateAlbumListAsync(MusicExplorerNodeItem node)
    {
        // Gefundene Tracks ermitteln
        await UpdateTrackListAsync(node);

        // Gefundene Albumids ermitteln
        var albumIds = new HashSet<int>();

        // The HashSet drops duplicates, so an album with ten matching tracks appears once; album
        // order follows the set, not the track sort order.
        foreach (var track in Tracks)
        {
            albumIds.Add(track.AlbumId);
        }

        // Alben ermitteln anhand der Albumids
        var foundAlbums = new List<HeliumAlbum>();

        foreach (var albumId in albumIds)
        {
            var album = _heliumAlbumCache.GetById(albumId);

            // Ids with no album in the cache are skipped rather than added as null.
            if (album != null)
            {
                foundAlbums.Add(album);
            }
        }

        var tmp = new ObservableCollection<HeliumAlbum>();

        foreach (var album in foundAlbums)
        {
            tmp.Add(album);
        }

        Albums = tmp;
    }

    /// <summary>
    /// Like the album list, this depends on the Tracks left by UpdateTrackListAsync, reduced to
    /// distinct detail ids.
    /// </summary>
    public async Task UpdateArtistListAsync(MusicExplorerNodeItem node)
    {
        // Gefundene Tracks ermitteln
        await UpdateTrackListAsync(node);
        var artistBusiness = ServiceLocator.Instance.ArtistViewBusiness;

        // Gefundene DetailIds ermitteln
        var detailIds = new HashSet<int>();

        foreach (var track in Tracks)
        {
            detailIds.Add(track.DetailId);
        }

        // Artists ermitteln
        var foundArtists = await artistBusiness.GetArtistIdsFromDetailIds(detailIds, true);
        var tmp = new ObservableCollection<HeliumArtist>();

        foreach (var artist in foundArtists)
        {
            tmp.Add(artist);
        }

        Artists = tmp;
    }
}
