/*
 * Serves as the view model behind a compact music-explorer tree whose selected node is turned into
 * lists of tracks, albums or artists. PopulateSync fills Items with fixed root nodes. Tree events
 * then reach the view model through three commands: expanding a node loads its children on demand,
 * each prepared item gets an icon, and a selection runs HandleSelection. HandleSelection always
 * builds the track list first, from the tracks cache, NodeFilter or business services depending on
 * the node type. In album or artist mode it then reduces those tracks to distinct albums or
 * artists, and finally reports the selected node type to SelectionChangedAction.
 */
#region using

using Helium.App.Classes;
using Helium.App.Dal.Interfaces;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Models;
using Helium.App.Models.Types;
using Helium.App.Types;
using Helium.Business;
using Helium.Business.Interfaces;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Telerik.Windows;
using Telerik.Windows.Controls;
using Helium.Models;

#endregion

namespace Helium.App.UserControls;

public class MiniMeViewModel : ViewModelBase
{
    #region Events

    /// <summary>
    /// Invoked with the selected node's type after HandleSelection has refreshed the list for the
    /// current Mode, so a listener sees the updated collections.
    /// </summary>
    public Action<NodeType> SelectionChangedAction { get; set; }

    #endregion

    #region Fields

    /// <summary>
    /// Backing list for the tree; PopulateSync adds to it directly and relies on
    /// ObservableCollection notifications rather than the Items setter.
    /// </summary>
    private ObservableCollection<MusicExplorerNodeItem> _items;

    private readonly IHeliumTracksCache _heliumTracksCache;
    private readonly IHeliumAlbumCache _heliumAlbumCache;
    private readonly IHeliumArtistCache _heliumArtistCache;

    #endregion

    #region Public properties

    /// <summary>
    /// Assigning a new collection raises a property change so the bound tree rebinds; adding or
    /// removing items does not go through this setter.
    /// </summary>
    public ObservableCollection<MusicExplorerNodeItem> Items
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
    /// <summary>
    /// Decides which of Tracks, Albums or Artists HandleSelection rebuilds; any other value only
    /// refreshes nothing and still raises SelectionChangedAction.
    /// </summary>
    public MiniMeModes Mode { get; set; }
    /// <summary>
    /// These three flags are read only by PopulateSync, so they must be set before it runs to add
    /// the matching optional root.
    /// </summary>
    public bool ShowSelectedAlbums { get; set; }
    public bool ShowSelectedArtists { get; set; }
    public bool ShowSelectedTracks { get; set; }

    /// <summary>
    /// Each update replaces these collections with new instances instead of changing their
    /// contents.
    /// </summary>
    public ObservableCollection<HeliumTrack> Tracks { get; set; } = [];
    public ObservableCollection<HeliumAlbum> Albums { get; set; } = [];
    public ObservableCollection<HeliumArtist> Artists { get; set; } = [];

    #endregion

    #region Construction

    /// <summary>
    /// Wires the tree commands and takes the three caches from the service locator, which must
    /// already be set up when the view model is created.
    /// </summary>
    public MiniMeViewModel()
    {
        LoadOnDemandCommand = new DelegateCommand(On_LoadOnDemandCommand);
        ItemPreparedCommand = new DelegateCommand(On_ItemPreparedCommand);
        SelectionChangedCommand = new DelegateCommand(On_SelectionChanged);
        _items = [];

        _heliumTracksCache = ServiceLocator.Instance.TracksCache;
        _heliumAlbumCache = ServiceLocator.Instance.AlbumCache;
        _heliumArtistCache = ServiceLocator.Instance.ArtistCache;
    }

    #endregion

    /// <summary>
    /// Appends nine fixed root nodes in display order, then up to three optional "selected" roots.
    /// It does not clear _items first, so a second call adds another full set of roots.
    /// </summary>
    public void PopulateSync()
    {
        // Only this root starts with an empty, non-null Children list, so On_LoadOnDemandCommand
        // takes the no-reload path for it; the other roots do not set Children here.
        var node = new MusicExplorerNodeItem
        {
            NodeType = NodeType.EntireLibrary,
            IsRoot = true,
            Title = TranslationHelper.GetString("EntireLibrary"),
            Children = [],
        };
        _items.Add(node);

        node = new MusicExplorerNodeItem
        {
            NodeType = NodeType.Library,
            IsRoot = true,
            Title = TranslationHelper.GetString("Library"),
        };
        _items.Add(node);

        node = new MusicExplorerNodeItem
        {
            NodeType = NodeType.ArtistRoot,
            IsRoot = true,
            Title = TranslationHelper.GetString("Artists"),
        };
        _items.Add(node);

        node = new MusicExplorerNodeItem
        {
            NodeType = NodeType.AlbumArtistRoot,
            IsRoot = true,
            Title = TranslationHelper.GetString("AlbumArtists"),
        };
        _items.Add(node);

        node = new MusicExplorerNodeItem
        {
            NodeType = NodeType.AlbumRoot,
            IsRoot = true,
            Title = TranslationHelper.GetString("Albums"),
        };
        _items.Add(node);

        node = new MusicExplorerNodeItem
        {
            NodeType = NodeType.TitleRoot,
            IsRoot = true,
            Title = TranslationHelper.GetString("Titles"),
        };
        _items.Add(node);

        node = new MusicExplorerNodeItem
        {
            NodeType = NodeType.RelYearRoot,
            IsRoot = true,
            Title = TranslationHelper.GetString("ReleaseYears"),
        };
        _items.Add(node);

        node = new MusicExplorerNodeItem
        {
            NodeType = NodeType.RecYearRoot,
            IsRoot = true,
            Title = TranslationHelper.GetString("RecordingYears"),
        };
        _items.Add(node);

        node = new MusicExplorerNodeItem
        {
            NodeType = NodeType.FavouriteRoot,
            IsRoot = true,
            Title = TranslationHelper.GetString("Favourites"),
        };
        _items.Add(node);

        // The optional roots follow the fixed ones, in the order albums, artists, tracks, each
        // only when its flag is true.
        if (ShowSelectedAlbums)
        {
            node = new MusicExplorerNodeItem
            {
                NodeType = NodeType.SelectedAlbums,
                IsRoot = true,
                Title = TranslationHelper.GetString("SelectedAlbums"),
            };
            _items.Add(node);
        }

        if (ShowSelectedArtists)
        {
            node = new MusicExplorerNodeItem
            {
                NodeType = NodeType.SelectedArtists,
                IsRoot = true,
                Title = TranslationHelper.GetString("SelectedArtists"),
            };
            _items.Add(node);
        }

        if (ShowSelectedTracks)
        {
            node = new MusicExplorerNodeItem
            {
                NodeType = NodeType.SelectedTracks,
                IsRoot = true,
                Title = TranslationHelper.GetString("SelectedTracks"),
            };
            _items.Add(node);
        }
    }

    /// <summary>
    /// Handles a load-on-demand request from the tree. A node whose Children is still null is
    /// filled once through ReloadChildrenAsync, after which on-demand loading is switched off for
    /// that container so expanding again does not reload. A node that already has a Children list
    /// but no children also has loading switched off, which removes the expander; a node with
    /// children keeps it.
    /// </summary>
    private async void On_LoadOnDemandCommand(object obj)
    {
        var args = (RoutedEventArgs)(obj as RadRoutedEventArgs);
        // Marking the event handled stops it from travelling further up the visual tree.
        args.Handled = true;

        if (args.OriginalSource is RadTreeViewItem expandedItem)
        {
            // Containers whose data item is not a MusicExplorerNodeItem are ignored.
            if (expandedItem.Item is not MusicExplorerNodeItem node)
            {
                return;
            }

            if (node.Children == null)
            {
                await node.ReloadChildrenAsync();
                expandedItem.IsLoadOnDemandEnabled = false;
                return;
            }

            if (!node.HasChildren)
            {
                expandedItem.IsLoadOnDemandEnabled = false;
            }
        }
    }

    /// <summary>
    /// Runs for every tree container the control prepares, including recycled ones, so the icon is
    /// assigned from the node each time it is shown.
    /// </summary>
    private void On_ItemPreparedCommand(object obj)
    {
        var treeViewItemPropertyModifiedEventArgs = obj as RadTreeViewItemPreparedEventArgs;
        var node = treeViewItemPropertyModifiedEventArgs.PreparedItem.Item as MusicExplorerNodeItem;

        NodeIconManager.AssignIcon(
            treeViewItemPropertyModifiedEventArgs,
            node);
    }

    /// <summary>
    /// Only the first newly added item is used, and only when it is a MusicExplorerNodeItem;
    /// deselection-only changes with no added items are ignored.
    /// </summary>
    private async void On_SelectionChanged(object obj)
    {
        var selectionChangeArgs = obj as SelectionChangedEventArgs;
        if (selectionChangeArgs is { AddedItems.Count: > 0 } && selectionChangeArgs.AddedItems[0] is MusicExplorerNodeItem node)
        {
            await HandleSelection(node);
        }
    }

    /// <summary>
    /// Dispatches on Mode. Albums and Artists both build on UpdateTrackListAsync, so Tracks is
    /// refreshed in every mode. A null item does nothing and does not raise SelectionChangedAction.
    /// </summary>
    public async Task HandleSelection(MusicExplorerNodeItem item)
    {
        if (item != null)
        {
            if (Mode == MiniMeModes.Tracks)
            {
                await UpdateTrackListAsync(item);
            }
            else if (Mode == MiniMeModes.Albums)
            {
                await UpdateAlbumListAsync(item);
            }
            else if (Mode == MiniMeModes.Artists)
            {
                await UpdateArtistListAsync(item);
            }

            // Notify interested parties of selection changed
            SelectionChangedAction?.Invoke(item.NodeType);
        }
    }

    /// <summary>
    /// Fills Tracks with the tracks that belong to the node. The switch only chooses the source
    /// sequence in data; the shared step at the end sorts it and assigns Tracks. Node types whose
    /// tracks are gathered elsewhere set Tracks to an empty collection and leave data null.
    /// </summary>
    public async Task UpdateTrackListAsync(MusicExplorerNodeItem node)
    {
        if (node == null)
        {
            return;
        }


        // Remains null only for the group of node types that set Tracks directly; the final step
        // checks for null so it does not overwrite that empty list.
        IEnumerable<HeliumTrack> data = null;
        var log = ServiceLocator.Instance.Log;
        var tracks = new List<HeliumTrack>();
        var useFilter = false;
        // Read once per call; in the Artist case it selects whether node.Title is matched against
        // the artist sort-order name or the plain artist name.
        var useSortOrder = HeliumGlobal.Instance.UseSortOrder;

        switch (node.NodeType)
        {
            //Entire library
            case NodeType.EntireLibrary:

                // When this branch runs, the full cache is narrowed by the music-explorer filter
                // and, if a volume filter expression is set, further to tracks whose DetailId is
                // in the filtered volume ids.
                if (useFilter)
                {
                    IEnumerable<HeliumTrack> filteredTracks = _heliumTracksCache.Data.Values.Select(x => x);
                    filteredTracks = NodeFilter.ApplyFilterToTrackList(filteredTracks);
                    if (!string.IsNullOrEmpty(NodeFilter.MusicExplorerVolumeFilterExpr))
                    {
                        var volIds = NodeFilter.FilteredVolumeIds(NodeFilter.MusicExplorerVolumeFilterExpr);
                        filteredTracks = filteredTracks.Where(x => volIds.Contains(x.DetailId));
                    }
                    data = filteredTracks;
                }
                else
                {
                    data = _heliumTracksCache.Data.Values;
                }

                break;

            //Artists, Albums, Titles
            case NodeType.Library:
            case NodeType.ArtistRoot:
            case NodeType.AlbumRoot:
            case NodeType.TitleRoot:
            case NodeType.RelYearRoot:
            case NodeType.RecYearRoot:
            case NodeType.PLSRoot:
            case NodeType.SMPRoot:
            case NodeType.PlayingHistoryRoot:
            case NodeType.HistoryDevice:
            case NodeType.FavouriteRoot:
            case NodeType.AlbumArtistRoot:

            //Years and months
            case NodeType.HistoryTrackDate:
            case NodeType.HistoryTrackMonth:
            case NodeType.HistoryTrackDay:
            case NodeType.HistoryViewDate:
            case NodeType.HistoryViewMonth:
            case NodeType.HistoryViewDay:
            case NodeType.ModifiedTrackDate:
            case NodeType.ModifiedTrackMonth:
            case NodeType.ModifiedTrackDay:
            case NodeType.AddedDateRoot:
            case NodeType.AddTrackMonth:
            case NodeType.AddTrackDay:
            case NodeType.MusicExplorerYears:

            // By titles
            case NodeType.TitlesByThe:
            case NodeType.Titles_Number:
            case NodeType.TitlesByNumericData:

            // By number of tracks
            case NodeType.NumberOfTracksArtists:
            case NodeType.NumberOfTracksAlbums:
            case NodeType.NumberOfTracksTitles:
            case NodeType.NumberOfTracksPlaylists:
            case NodeType.NumberOfTracksSmartPlaylists:
            case NodeType.NumberOfTracksHistory:

            //Last five played tracks/views
            case NodeType.LastFiveHistoryTracks:
            case NodeType.LastFiveHistoryViews:
                // For these cases, no data is given to the minime.
                // Retrieving this data is done elsewhere
                Tracks = [];
                break;

            //Folder
            case NodeType.Folder:

                if (HeliumGlobal.Instance.ApplyMeFilterToTrackList
                    & useFilter)
                {
                    data = _heliumTracksCache.Data.Values;
                    data = data.Where(x => x.Path.StartsWith(node.Path, StringComparison.CurrentCultureIgnoreCase));
                    if (!string.IsNullOrEmpty(NodeFilter.MusicExplorerVolumeFilterExpr))
                    {
                        var volIds = NodeFilter.FilteredVolumeIds(NodeFilter.MusicExplorerVolumeFilterExpr);
                        data = data.Where(x => volIds.Contains(x.DetailId));
                    }
                    data = NodeFilter.ApplyFilterToTrackList(data);
                }
                else
                {
                    // This one may use the filter; but be aware that it works solely on path
                    // e.g. parent is 'music' and sub is 'music library'
                    // than the filter 'music' would complete include all sub items.
                    // That is why we add the '\\' to the search

                    tracks = [];
                    // Keeps tracks whose path is the node path itself or lies under it after a
                    // separator. For example, with node path C:\music, C:\music\a.mp3 is kept,
                    // while C:\music library\b.mp3 passes the first StartsWith but fails the
                    // C:\music\ test and is dropped.
                    foreach (var track in _heliumTracksCache.Data.Values)
                    {
                        if (!track.Path.StartsWith(node.Path, StringComparison.CurrentCultureIgnoreCase))
                        {
                            continue;
                        }

                        // A path of equal length that passed the prefix test equals the node path,
                        // ignoring case, so it needs no separator check.
                        if (track.Path.Length == node.Path.Length)
                        {
                            tracks.Add(track);
                        }
                        else
                        {
                            var p = node.Path + "\\";
                            if (track.Path.StartsWith(p, StringComparison.CurrentCultureIgnoreCase))
                            {
                                tracks.Add(track);
                            }
                        }
                    }
                    data = tracks;
                }

                break;

            //Years
            case NodeType.HistoryTrackYear:
                // For year nodes Id holds the year, and the match is on the track's LastModified
                // date.
                data = NodeFilter.TracksFiltered.Where(x => x.LastModified.Year == node.Id);
                break;

            // Month leaves keep the month in their own Id and the year in their parent's Id; day
            // leaves add one more level. For example, a day leaf with Id 14 under a month node
            // with Id 5 matches tracks modified on day 14 of month 5 of the grandparent's year.
            case NodeType.HistoryTrackYearMonthLeaf:
                var year = node.Parent.Id;
                data = NodeFilter.TracksFiltered
                    .Where(x => x.LastModified.Year == year && x.LastModified.Month == node.Id);
                break;

            case NodeType.HistoryTrackYearMonthDayLeaf:
                year = node.Parent.Parent.Id;
                var month = node.Parent.Id;
                data = NodeFilter.TracksFiltered
                    .Where(x =>
                        x.LastModified.Year == year
                        && x.LastModified.Month == month
                        && x.LastModified.Day == node.Id);
                break;

            //Track added YYYY
            case NodeType.AddedDateYear:
                // Uses the same year/month/day layout as the history nodes above, matched against
                // AddedDate instead of LastModified.
                data = NodeFilter.TracksFiltered.Where(x => x.AddedDate.Year == node.Id);
                break;

            case NodeType.AddedDateMonth:
                year = node.Parent.Id;
                data = NodeFilter.TracksFiltered
                    .Where(x => x.AddedDate.Year == year && x.AddedDate.Month == node.Id);
                break;

            case NodeType.AddedDateDay:
                year = node.Parent.Parent.Id;
                month = node.Parent.Id;
                data = NodeFilter.TracksFiltered
                    .Where(x =>
                        x.AddedDate.Year == year
                        && x.AddedDate.Month == month
                        && x.AddedDate.Day == node.Id);
                break;

            //Played YYYY
            case NodeType.PlayingHistoryYear:
                // Played-date nodes get their tracks from NodeBuilder, which works from playing
                // history rather than from a date field on the track.
                data = NodeBuilder.GetPlayedYearTracks(node);
                break;

            case NodeType.PlayingHistoryMonth:
                data = NodeBuilder.GetPlayedMonthTracks(node);
                break;

            case NodeType.PlayingHistoryDay:
                data = NodeBuilder.GetPlayedDayTracks(node);
                break;

            //Album collections
            case NodeType.AlbumCollection:
                // Local / Global
                var r = await ServiceLocator.Instance.AlbumViewBusiness.AlbumsInCollectionAsync(node.Id);
                var albums = r.Select(x => x.AlbumId);
                if (useFilter)
                {
                    data = NodeFilter.TracksFiltered.Where(x => albums.Contains(x.AlbumId));
                }
                else
                {
                    data = _heliumTracksCache.Data.Values.Where(x => albums.Contains(x.AlbumId));
                }
                break;

            case NodeType.FavouriteAlbumsRoot:

                // Local / Global
                if (useFilter)
                {
                    // When this branch runs, favourite albums are limited to albums that still
                    // have at least one filtered track before those tracks are selected.
                    var albumIds = NodeFilter.TracksFiltered.Select(x => x.AlbumId).Distinct();
                    albums = _heliumAlbumCache.Data.Values
                        .Where(x => x.IsFavourite && albumIds.Contains(x.AlbumId)).Select(x => x.AlbumId);
                    data = NodeFilter.TracksFiltered.Where(x => albums.Contains(x.AlbumId));
                }
                else
                {
                    albums = _heliumAlbumCache.Data.Values
                        .Where(x => x.IsFavourite).Select(x => x.AlbumId);
                    data = _heliumTracksCache.Data.Values.Where(x => albums.Contains(x.AlbumId));
                }
                break;

            case NodeType.FavouriteArtistsRoot:

                // Local / Global
                var ids = await GeneralBusiness.GeneralBusinessFactory(ServiceLocator.Instance.Resolve<Abstractions.Interfaces.IConnectionProps>(), log).GetDetailIdsFromArtistFavouritesAsync();
                data = NodeFilter.TracksFiltered.Where(x => ids.Contains(x.DetailId));
                break;

            case NodeType.FavouriteTracksRoot:
                // Local / Global
                if (useFilter)
                {
                    data = NodeFilter.TracksFiltered.Where(x => x.IsFavourite);
                }
                else
                {
                    data = _heliumTracksCache.Data.Values.Where(x => x.IsFavourite);
                }
                break;

            // Resolves the node title to one artist id, using the first case-insensitive match on
            // the sort-order name or the plain name. It then collects every album whose mapped
            // artist list contains that id and keeps the filtered tracks of those albums.
            case NodeType.Artist:
                // This mode connects to the artist cache

                var artists = ServiceLocator.Instance.ArtistCache;
                var artistMappings = ServiceLocator.Instance.AlbumArtistMapperCache;
                // -1 marks "no artist found" and leads to an empty track list instead of a search
                // of the mapper.
                var artistId = -1;
                if (useSortOrder)
                {
                    var artist = artists.Data.Values.FirstOrDefault(x => x.ArtistSortOrder.Equals(node.Title, StringComparison.CurrentCultureIgnoreCase));
                    if (artist != null)
                    {
                        artistId = artist.ArtistId;
                    }
                }
                else
                {
                    var artist = artists.Data.Values.FirstOrDefault(x => x.ArtistName.Equals(node.Title, StringComparison.CurrentCultureIgnoreCase));
                    if (artist != null)
                    {
                        artistId = artist.ArtistId;
                    }
                }

                var foundAlbumIds = new HashSet<int>();
                if (artistId != -1)
                {
                    // A full scan of the mapper is needed because it is keyed by album id, and the
                    // artist id is found only in each album's list of artists.
                    foreach (var albumId in artistMappings.AlbumArtistMapper.Keys)
                    {
                        if (artistMappings.AlbumArtistMapper[albumId].Contains(artistId))
                        {
                            foundAlbumIds.Add(albumId);
                        }
                    }

                    data = NodeFilter.TracksFiltered.Where(x => foundAlbumIds.Contains(x.AlbumId));
                }
                else
                {
                    data = new List<HeliumTrack>();
                }
                break;

            default:
                // This retrieves the individual tracks belonging to the selected node
                // It is available in the database table. Only click-expansion/reload needed
                data = NodeBuilder.GetTracksByWhereStatement(node);
                break;
        }

        if (data != null)
        {
            // GetSortingLinq returns a Dynamic LINQ ordering string that is applied to data
            // through AsQueryable. Recent-track nodes skip it so their order is kept, and an empty
            // string also leaves the source order unchanged.
            var orderBy = ServiceLocator.Instance.TrackViewBusiness.GetSortingLinq(true);
            if (!string.IsNullOrEmpty(orderBy) && node.NodeType != NodeType.RecentTracks)
            {
                Tracks = new ObservableCollection<HeliumTrack>(data.AsQueryable().OrderBy(orderBy));
            }
            else
            {
                Tracks = new ObservableCollection<HeliumTrack>(data);
            }
        }
    }

    /// <summary>
    /// Builds Albums from the distinct AlbumId values of the freshly built Tracks. Ids that the
    /// album cache cannot resolve are skipped, and the resulting order follows the HashSet, not the
    /// track order.
    /// </summary>
    public async Task UpdateAlbumListAsync(MusicExplorerNodeItem node)
    {
        // Get list of tracks belonging to this node
        await UpdateTrackListAsync(node);

        // A HashSet removes duplicates, so an album with twelve tracks among the results is looked
        // up and listed once.
        var ids = new HashSet<int>();
        foreach (var track in Tracks)
        {
            ids.Add(track.AlbumId);
        }

        var albums = new List<HeliumAlbum>();
        foreach (var id in ids)
        {
            var album = _heliumAlbumCache.GetById(id);
            if (album != null)
            {
                albums.Add(album);
            }
        }

        Albums = new ObservableCollection<HeliumAlbum>(albums);
    }

    /// <summary>
    /// Builds Artists from the distinct DetailId values of the freshly built Tracks. The artist
    /// view business maps those ids to artist objects, and its result is used as the new collection
    /// as it is.
    /// </summary>
    public async Task UpdateArtistListAsync(MusicExplorerNodeItem node)
    {
        // Get list of tracks belonging to this node
        await UpdateTrackListAsync(node);
        var artistService = ServiceLocator.Instance.ArtistViewBusiness;

        var ids = new HashSet<int>();
        foreach (var track in Tracks)
        {
            ids.Add(track.DetailId);
        }

        var artistIds = await artistService.GetArtistIdsFromDetailIds(ids, true);
        Artists = new ObservableCollection<HeliumArtist>(artistIds);
    }
}
