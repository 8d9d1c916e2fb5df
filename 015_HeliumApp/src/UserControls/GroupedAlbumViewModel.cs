/*
 * Builds the flat list of root nodes for an album tree, either one node per album or one group
 * node per distinct value of a chosen album property. Populate stores the source view model and
 * fills Items. ChangeGroupMode switches the grouping and sort direction and rebuilds Items from
 * that same source. Group nodes carry only a title, path and sometimes an id, and album nodes
 * carry the album itself. Selecting an album node reports its id through AlbumSelectedAction,
 * double-clicking it starts playback, and the favourite command saves the new state and publishes
 * an event.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Events;
using Helium.App.Models;
using Helium.App.Models.Types;
using Helium.App.Types;
using Helium.App.ViewModels;
using Telerik.Windows;
using Telerik.Windows.Controls;
using ViewModelBase = Telerik.Windows.Controls.ViewModelBase;
using DelegateCommand = Telerik.Windows.Controls.DelegateCommand;
using RelayCommand = Helium.App.Infrastructure.Commands.RelayCommand;
using SelectionChangedEventArgs = System.Windows.Controls.SelectionChangedEventArgs;
using Helium.Models;

namespace Helium.App.UserControls;

/// <summary>
/// Its state is the source AlbumViewModel set by Populate, the current GroupMode and the static
/// sort direction, and every rebuild clears Items before adding nodes.
/// </summary>
public class GroupedAlbumViewModel : ViewModelBase
{
    #region Static fields

    /// <summary>
    /// Static, so one ChangeGroupMode call sets the sort direction for every instance of this
    /// class, not only the caller.
    /// </summary>
    private static bool _ascendingGrouping = false;

    #endregion

    #region Delegates, Properties, Backers

    private ObservableCollection<GroupedAlbumNodeItem> _items;

    /// <summary>
    /// Receives the album id and the manual flag passed to HandleSelection, and is invoked only for
    /// album nodes.
    /// </summary>
    public Action<int, bool> AlbumSelectedAction { get; set; }

    /// <summary>
    /// Set by Populate and reused by every later rebuild, and also handed to each created node.
    /// </summary>
    private AlbumViewModel SourceVm { get; set; }

    public ObservableCollection<GroupedAlbumNodeItem> Items
    {
        get => _items;
        set
        {
            _items = value;
            OnPropertyChanged(() => Items);
        }
    }

    public ICommand LoadOnDemandCommand { get; set; }

    public ICommand ItemPreparedCommand { get; set; }

    public ICommand SelectionChangedCommand { get; set; }

    public ICommand TreeItemDoubleClickedCommand { get; set; }

    /// <summary>
    /// Changed only through ChangeGroupMode, which rebuilds Items right away.
    /// </summary>
    public AlbumGroupModes GroupMode { get; private set; }

    public RelayCommand ChangeFavCommand { get; }

    #endregion

    #region CTOR

    public GroupedAlbumViewModel()
    {
        LoadOnDemandCommand = new DelegateCommand(On_LoadOnDemandCommand);
        ItemPreparedCommand = new DelegateCommand(On_ItemPreparedCommand);
        SelectionChangedCommand = new DelegateCommand(On_SelectionChanged);
        TreeItemDoubleClickedCommand = new DelegateCommand(OnTreeItemDoubleClicked);
        // The argument must be a SetFavouriteHolder, otherwise the cast throws
        // InvalidCastException.
        ChangeFavCommand = new RelayCommand(o =>
        {
	        // When UnlockPartymode returns false, nothing is stored and no event is published.
	        if (!GeneralAppHelpers.UnlockPartymode())
		        return;

            var sfh = (SetFavouriteHolder)o;

            // The favourite state is stored first, and the event below then tells other listeners
            // about the same id and state.
            ServiceLocator.Instance.AlbumViewBusiness.SetAlbumFavourite(sfh.Id, sfh.State);

            ServiceLocator.Instance.EventAggregator.PublishAsync(new AlbumFavouriteChangedSoftEvent()
            {
                AlbumId = sfh.Id,
                IsFavourite = sfh.State
            });
        });
        _items = [];
    }

    #endregion

    #region Public methods

    /// <summary>
    /// Call this before ChangeGroupMode, because every rebuild reads the albums from the view model
    /// stored here.
    /// </summary>
    public void Populate(AlbumViewModel vm)
    {
        SourceVm = vm;
        InternalPopulate();
    }

    private void InternalPopulate()
    {
        // Invoke runs the rebuild on the UI thread and blocks the caller until Items has been
        // refilled.
        Application.Current.Dispatcher.Invoke(() =>
        {
            Items.Clear();

            switch (GroupMode)
            {
                // Album nodes keep the order of SourceVm.Albums, with no sorting.
                case AlbumGroupModes.None:
                    foreach (var album in SourceVm.Albums)
                        AddAlbumNode(album);
                    break;
                case AlbumGroupModes.ReleaseYear:
                {
                    // For release years 2001, 1999 and 2001, Distinct gives 2001 and 1999, and the
                    // descending order keeps 2001 first.
                    var years = _ascendingGrouping ? SourceVm.Albums.Select(x => x.ReleaseYear).Distinct().OrderBy(x => x)
                        : SourceVm.Albums.Select(x => x.ReleaseYear).Distinct().OrderByDescending(x => x);
                    foreach (var year in years)
                    {
                        // The year itself is passed as the node id.
                        AddInternalNode(year.ToString(), NodeType.YearGroup, year.ToString(), year);
                    }
                    break;
                }
                case AlbumGroupModes.AlbumLetter:
                {
                    var useSortOrder = HeliumGlobal.Instance.UseSortOrder;
                    var displaySortOrder = HeliumGlobal.Instance.ShowSortOrderValues;
                    IEnumerable<HeliumAlbum> src;
                    Func<HeliumAlbum, string> sel;
                    // Take an album named "The Wall" with the sort order "Wall, The". The first
                    // branch groups it under "W" and the second under "T". Both skip albums that
                    // have no sort order. The third branch groups by the name's first letter, "T",
                    // for every album.
                    if (useSortOrder && !displaySortOrder)
                    {
                        src = SourceVm.Albums.Where(x => !string.IsNullOrEmpty(x.AlbumSortOrder));
                        sel = x => x.AlbumSortOrder.Substring(0, 1).ToUpper();
                    }
                    else if (useSortOrder)
                    {
                        src = SourceVm.Albums.Where(x => !string.IsNullOrEmpty(x.AlbumSortOrder));
                        sel = x => x.AlbumName.Substring(0, 1).ToUpper();
                    }
                    else
                    {
                        src = SourceVm.Albums;
                        sel = x => x.AlbumName.Substring(0, 1).ToUpper();
                    }

                    // Duplicate letters collapse, so each letter gives one group node, sorted by
                    // string order.
                    var letters = _ascendingGrouping ? src.Select(sel).Distinct().OrderBy(x => x)
                        : src.Select(sel).Distinct().OrderByDescending(x => x);
                    foreach (var letter in letters)
                    {
                        AddInternalNode(letter, NodeType.AlbumNameGroup, letter, 0);
                    }
                    break;
                }
                    
                case AlbumGroupModes.Label:
                {
                    var labels = _ascendingGrouping ? SourceVm.Albums.Select(x => x.AlbumLabel).Distinct().OrderBy(x => x)
                        : SourceVm.Albums.Select(x => x.AlbumLabel).Distinct().OrderByDescending(x => x);
                    foreach (var label in labels)
                        AddInternalNode(label, NodeType.AlbumLabel, label, 0);
                    break;
                }
                case AlbumGroupModes.PartOfSeries:
                {
                    var catNumbers = _ascendingGrouping ? SourceVm.Albums.Select(x => x.PartOfSeries).Distinct().OrderBy(x => x)
                        : SourceVm.Albums.Select(x => x.PartOfSeries).Distinct().OrderByDescending(x => x);
                    foreach (var catNumber in catNumbers)
                        AddInternalNode(catNumber, NodeType.AlbumCatNumber, catNumber, 0);
                    break;
                }
                case AlbumGroupModes.TotalItems:
                {
                    var itemCounts = _ascendingGrouping ? SourceVm.Albums.Select(x => x.TotalItems).Distinct().OrderBy(x => x)
                        : SourceVm.Albums.Select(x => x.TotalItems).Distinct().OrderByDescending(x => x);
                    foreach (var itemCount in itemCounts)
                        AddInternalNode(itemCount.ToString(), NodeType.AlbumItemCount, itemCount.ToString(), itemCount);
                    break;
                }
                case AlbumGroupModes.AddedDate:
                {
                    // Dates are reduced to the day, and in the yyyy-MM-dd form string order
                    // matches date order, so two albums added on the same day share one node.
                    var dates = _ascendingGrouping ? SourceVm.Albums.Select(x => x.AddedDate.ToString("yyyy-MM-dd")).Distinct().OrderBy(x => x)
                        : SourceVm.Albums.Select(x => x.AddedDate.ToString("yyyy-MM-dd")).Distinct().OrderByDescending(x => x);
                    foreach (var date in dates)
                        AddInternalNode(date, NodeType.AlbumDate, date, 0);
                    break;
                }
                case AlbumGroupModes.AlbumArtist:
                {
                    var useSortOrderArtist = HeliumGlobal.Instance.UseSortOrder;
                    var showSortOrderValuesArtist = HeliumGlobal.Instance.ShowSortOrderValues;
                    // Albums are sorted by artist sort order where it is enabled and present, and
                    // by album artist otherwise. Each album is then shown by its sort order only
                    // if showing sort values is also enabled. For example, with sort order on and
                    // display off, "The Beatles" with the sort order "Beatles" sorts among the Bs
                    // but is titled "The Beatles".
                    foreach (var artist in (_ascendingGrouping
                                 ? SourceVm.Albums.OrderBy(x => useSortOrderArtist && !string.IsNullOrEmpty(x.ArtistSortOrder) ? x.ArtistSortOrder : x.AlbumArtist)
                                 : SourceVm.Albums.OrderByDescending(x => useSortOrderArtist && !string.IsNullOrEmpty(x.ArtistSortOrder) ? x.ArtistSortOrder : x.AlbumArtist))
                             .Select(x => useSortOrderArtist && showSortOrderValuesArtist && !string.IsNullOrEmpty(x.ArtistSortOrder) ? x.ArtistSortOrder : x.AlbumArtist)
                                 .Distinct())
                    {
                        // Adds a node only when at least one album produces this display value
                        // through the same expression used to build the list.
                        if (SourceVm.Albums.Count(x => (useSortOrderArtist && showSortOrderValuesArtist && !string.IsNullOrEmpty(x.ArtistSortOrder) ? x.ArtistSortOrder : x.AlbumArtist) == artist) > 0)
                            AddInternalNode(artist, NodeType.AlbumArtistName, artist, 0);
                    }

                    break;
                }
                
                case AlbumGroupModes.Collection:
                {
                    // One cache maps a collection id to its name, and the other maps a collection
                    // id to its album ids.
                    var homeContext = ServiceLocator.Instance.AlbumCollectionCache; // id -> name
                    var mapContext = ServiceLocator.Instance.AlbumCollectionMapCache; // (CollectionId -> [AlbumIds])

                    var usedCollectionIds = new HashSet<int>();
                    // The set of album ids in view lets each collection's album list be tested
                    // with fast Contains lookups.
                    var inputAlbumIds = new HashSet<int>(SourceVm.Albums.Select(a => a.AlbumId));
                    foreach (var (colId, albumIds) in mapContext.AlbumCollectionMap)
                    {
                        // does this collection include any album in our input set?
                        if (albumIds.Any(inputAlbumIds.Contains))
                        {
                            usedCollectionIds.Add(colId);
                        }
                    }
                    
                    var result = new Dictionary<int, string>();
                    // Names come from the name cache, so a used collection id that has no entry
                    // there gets no node.
                    foreach (var id in homeContext.AlbumsCollections.Keys)
                    {
                        if (usedCollectionIds.Contains(id))
                        {
                            result.Add(id, homeContext.AlbumsCollections[id]);
                        }
                    }

                    // Collections are ordered by name in the chosen direction, and the node id is
                    // the collection id, not 0.
                    var orderedResult = _ascendingGrouping ? result.OrderBy(kv => kv.Value).ToDictionary(kv => kv.Key, kv => kv.Value)
                        : result.OrderByDescending(kv => kv.Value).ToDictionary(kv => kv.Key, kv => kv.Value);
                    foreach (var id in orderedResult.Keys)
                        AddInternalNode(orderedResult[id], NodeType.AlbumGroupedCollection, orderedResult[id], id);
                    break;
                }
                case AlbumGroupModes.Genre:
                {
                    var genres = _ascendingGrouping ? SourceVm.Albums.Select(x => x.AlbumGenre).Distinct().OrderBy(x => x)
                        : SourceVm.Albums.Select(x => x.AlbumGenre).Distinct().OrderByDescending(x => x);
                    foreach (var genre in genres)
                        AddInternalNode(genre, NodeType.AlbumGenre, genre, 0);
                    break;
                }
                case AlbumGroupModes.AlbumVersion:
                {
                    var version = _ascendingGrouping ? SourceVm.Albums.Select(x => x.AlbumVersion).Distinct().OrderBy(x => x)
                        : SourceVm.Albums.Select(x => x.AlbumVersion).Distinct().OrderByDescending(x => x);
                    foreach (var v in version)
                        AddInternalNode(v, NodeType.AlbumVersion, v, 0);
                    break;
                }
                case AlbumGroupModes.ReleaseType:
                {
                    var relTypes = _ascendingGrouping ? SourceVm.Albums.Select(x => x.ReleaseTypeString).Distinct().OrderBy(x => x)
                        : SourceVm.Albums.Select(x => x.ReleaseTypeString).Distinct().OrderByDescending(x => x);
                    foreach (var relType in relTypes)
                        AddInternalNode(relType, NodeType.AlbumRelType, relType, 0);
                    break;
                }
                // Path grouping and unknown modes return here, after the Clear, so Items stays
                // empty.
                case AlbumGroupModes.Path:
                default:
                    return;
            }
        });
    }
    
    /// <summary>
    /// Album nodes are roots at level 1. The title uses the aggregated name and the path the plain
    /// album name.
    /// </summary>
    private void AddAlbumNode(HeliumAlbum album)
    {
        var newItem = new GroupedAlbumNodeItem
        {
            NodeType = NodeType.Album,
            Parent = null,
            IsRoot = true, 
            Level = 1,
            Title = album.AggregatedAlbumName,
            Path = album.AlbumName,
            Id = album.AlbumId,
            Album = album, 
            AlbumViewModel = SourceVm
        };
        Items.Add(newItem);
    }
    
    /// <summary>
    /// Group nodes are roots at level -1 with no Album set. Every caller passes the same value as
    /// path and title.
    /// </summary>
    private void AddInternalNode(string path, NodeType nodeType, string title, int id)
    {
        var newItem = new GroupedAlbumNodeItem
        {
            NodeType = nodeType,
            Parent = null,
            IsRoot = true, 
            Level = -1,
            Title = title,
            Path = path,
            Id = id,
            AlbumViewModel = SourceVm
        };
        Items.Add(newItem);
    }
    #endregion

    #region Event handlers

    private void On_ItemPreparedCommand(object obj)
    {
    }

    /// <summary>
    /// The event is marked handled before the type checks, so it counts as handled even when no
    /// tree item is found.
    /// </summary>
    private void On_LoadOnDemandCommand(object obj)
    {
        if (obj is not RadRoutedEventArgs e)
            return;

        e.Handled = true;

        if (e.OriginalSource is not RadTreeViewItem item)
            return;

        if (item.Item is not GroupedAlbumNodeItem dataItem)
            return;

        // Load-on-demand is switched off only for locator nodes, and other nodes keep their
        // setting.
        if (dataItem.NodeType == NodeType.LoadOnDemandLocator)
            item.IsLoadOnDemandEnabled = false;
    }

    private void On_SelectionChanged(object obj)
    {
        if (obj is not SelectionChangedEventArgs args)
            return;

        // Only the first newly selected item is handled, and deselection alone does nothing.
        if (args.AddedItems is { Count: > 0 })
        {
            var selectedItem = args.AddedItems[0] as GroupedAlbumNodeItem;
            HandleSelection(selectedItem, true);
        }
    }

    /// <summary>
    /// Group nodes and null items are ignored. Tree selection passes manual as true.
    /// </summary>
    public void HandleSelection(GroupedAlbumNodeItem item, bool manual)
    {
        if (item is { NodeType: NodeType.Album })
            AlbumSelectedAction?.Invoke(item.Id, manual);
    }

    #endregion

    #region Private methods

    /// <summary>
    /// The direction is stored before the rebuild, because InternalPopulate reads it while ordering
    /// the groups.
    /// </summary>
    public void ChangeGroupMode(AlbumGroupModes mode, bool ascending)
    {
        _ascendingGrouping = ascending;
        GroupMode = mode;
        InternalPopulate();
    }
    
    private void OnTreeItemDoubleClicked(object args)
    {
        var clr = args as RadRoutedEventArgs;
        var item = clr.OriginalSource as RadTreeViewItem;
        if (item == null)
            return;

        var nodeItem = item.Item as GroupedAlbumNodeItem;
        if (nodeItem == null)
            return;

        // Only album nodes start playback, and only they mark the double-click handled, so group
        // nodes leave the event to the tree.
        if (nodeItem.NodeType == NodeType.Album)
        {
            GeneralAppHelpers.PlayAlbum(nodeItem.Id);
            clr.Handled = true;
        }
    }
    #endregion
}
