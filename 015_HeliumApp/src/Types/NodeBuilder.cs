/*
 * Turns music-explorer nodes into their child nodes and finds the tracks behind them, choosing the
 * source by node type. My-computer nodes read the disk, library folders come from the segments of
 * the filtered tracks' paths, and playlists come from cached lists. Volumes come from the volume
 * cache and play history from its dates. Every other type is treated as a level of a root's
 * structure: the tracks are grouped by the TrackKeys field that the root's structure assigns to
 * the next level. Slow sources run on the thread pool under the caller's token, and each node's
 * Level, Parent, Title and Id are what later track lookups use.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Helium.Abstractions.Interfaces;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Models.Classes;
using Helium.App.Models.Types;
using Helium.App.Classes;
using Helium.Business;
using Helium.Models;

namespace Helium.App.Types;

/// <summary>
/// Builds the children of the music explorer's nodes and the track lists behind them.
/// A root's child levels come from its entry in NewMusicExplorerSettings (Childs[0] is the root itself, Childs[n]
/// the node type of level n): each level groups the library's tracks (NodeFilter.TracksFiltered) by the value of a
/// track field, and a node stands for the tracks whose fields equal the titles of the node and its parents.
/// Library folders come from the tracks' paths, "my computer" nodes from the disk, playlists, web radio channels,
/// collections, volumes and the playing history from the library database.
/// </summary>
public static class NodeBuilder
{
    /// <summary>
    /// Set while a folder tree is built fresh: new disk folder nodes are then probed for sub folders, so those
    /// without any show no expander. Cleared when the tree is saved, as a restored tree keeps its loaded nodes.
    /// </summary>
    public static bool ExpandChildrens { get; set; }

    /// <summary>
    /// This has no initial value, so it stays null until ReadWebRadioChannelsAsync completes.
    /// </summary>
    public static List<WebRadioChannel> WebRadioChannels { get; private set; }

    /// <summary>
    /// It starts empty so that PlaylistChildren works before the first read. Each read replaces the
    /// whole list.
    /// </summary>
    public static List<HeliumPlaylist> Playlists { get; private set; } = new List<HeliumPlaylist>();

    public static List<HeliumPlaylistFolder> PlaylistFolders { get; private set; } = new List<HeliumPlaylistFolder>();

    /// <summary>The value of a track that a node of the given type groups by.</summary>
    private static readonly Dictionary<NodeType, Func<HeliumTrack, string>> TrackKeys = new Dictionary<NodeType, Func<HeliumTrack, string>>
    {
        { NodeType.ArtistFirstLetter, x => FirstLetter(x.Artist) },
        { NodeType.Artist, x => x.Artist },
        { NodeType.AlbumArtistFirstLetter, x => FirstLetter(x.AlbumArtist) },
        { NodeType.AlbumArtist, x => x.AlbumArtist },
        { NodeType.AlbumFirstLetter, x => FirstLetter(x.Album) },
        { NodeType.Album, x => x.Album },
        { NodeType.TitleFirstLetter, x => FirstLetter(x.Title) },
        { NodeType.Title, x => x.Title },
        { NodeType.GenreFirstLetter, x => FirstLetter(x.Genre) },
        { NodeType.Genre, x => x.Genre },
        { NodeType.RelYearDecade, x => DecadeRange(x.ReleaseYear) },
        { NodeType.RelYear, x => Text(x.ReleaseYear) },
        { NodeType.RecYearDecade, x => DecadeRange(x.RecordingYear) },
        { NodeType.RecYear, x => Text(x.RecordingYear) },
        { NodeType.OriginalYear, x => Text(x.OrgYear) },
        { NodeType.Label, x => x.Publisher },
        { NodeType.PublishersFirstLetter, x => FirstLetter(x.Publisher) },
        { NodeType.PartOfSeries, x => x.PartOfSeries },
        { NodeType.Rating, x => Text(x.Rating) },
        { NodeType.Mood, x => x.Mood },
        { NodeType.Situation, x => x.Situation },
        { NodeType.Preference, x => x.Preference },
        { NodeType.Tempo, x => x.Tempo },
        { NodeType.ReleaseType, x => x.ReleaseType.ToString() },
        { NodeType.Quality, x => Text(x.Quality) },
        { NodeType.Grouping, x => x.Grouping },
        { NodeType.Composer, x => x.Composer },
        { NodeType.Conductor, x => x.Conductor },
        { NodeType.Lyricist, x => x.Lyricist },
        { NodeType.Produced, x => x.Produced },
        { NodeType.BandOrchestra, x => x.BandOrchestra },
        { NodeType.OriginalArtist, x => x.OrgArtist },
        { NodeType.OriginalTitle, x => x.OrgTitle },
        { NodeType.OriginalLyricist, x => x.OrgLyricist },
        { NodeType.Language, x => x.Language },
        { NodeType.Media, x => x.Media },
        { NodeType.CatalogNumber, x => x.CatalogNumber },
        { NodeType.Remix, x => x.Remix },
        { NodeType.Subtitle, x => x.Subtitle },
        { NodeType.AlbumSubtitle, x => x.AlbumSubtitle },
        { NodeType.Bitrate, x => Text(x.Bitrate) },
        { NodeType.InitialKey, x => x.InitialKey },
        { NodeType.AlbumVersion, x => x.AlbumVersion },
        { NodeType.Custom1, x => x.Custom1 },
        { NodeType.Custom2, x => x.Custom2 },
        { NodeType.Custom3, x => x.Custom3 },
        { NodeType.Custom4, x => x.Custom4 },
        { NodeType.Custom5, x => x.Custom5 },
        { NodeType.Custom6, x => x.Custom6 },
        { NodeType.Custom7, x => x.Custom7 },
        { NodeType.Custom8, x => x.Custom8 },
        { NodeType.Custom9, x => x.Custom9 },
        { NodeType.Custom10, x => x.Custom10 },
    };

    /// <summary>
    /// The log is resolved from the service locator at each use. General does the same and calls
    /// GeneralBusinessFactory on every access.
    /// </summary>
    private static IImLog Log => ServiceLocator.Instance.Log;

    private static GeneralBusiness General => GeneralBusiness.GeneralBusinessFactory(ServiceLocator.Instance.Resolve<IConnectionProps>(), Log);

    /// <summary>The first year of the decade of <paramref name="year"/> (1987 gives 1980).</summary>
    public static int NearestTenth(int year) => year - year % 10;

    /// <summary>
    /// The two reads run one after the other. Between them, Playlists already holds the new data
    /// while PlaylistFolders still holds the old.
    /// </summary>
    public static async Task ReadPlaylistsAndFoldersAsync()
    {
        var business = ServiceLocator.Instance.PlaylistBusiness;
        Playlists = await business.GetPlaylistsAsync();
        PlaylistFolders = await business.GetPlaylistFoldersAsync();
    }

    public static async Task ReadWebRadioChannelsAsync()
    {
        // Runs the synchronous GetWebRadioChannels on the thread pool so the caller is not
        // blocked.
        WebRadioChannels = await Task.Run(() => General.GetWebRadioChannels());
    }

    /// <summary>The child nodes of <paramref name="node"/>, by its type (see the class comment).</summary>
    public static async Task<ObservableCollection<MusicExplorerNodeItem>> BuildChildrenAsync(MusicExplorerNodeItem node, CancellationToken cancellationToken)
    {
        // MyComputerMode is tested first, so any node made by DiskNode is read from disk whatever
        // its type. CustomPath nodes are read from disk as well.
        if (node.MyComputerMode || node.NodeType is NodeType.MyComputerDrive or NodeType.MyComputerFolder or NodeType.MyComputerSpecialFolder
                or NodeType.MyComputerFavourites or NodeType.CustomPath)
        {
            // The token cancels the work before it starts here, and between folders inside
            // DiskFolders. Either way the cancellation reaches the caller as an
            // OperationCanceledException from the await.
            return await Task.Run(() => DiskFolders(node, cancellationToken), cancellationToken);
        }
        switch (node.NodeType)
        {
            case NodeType.MyComputerRoot:
                // Runs synchronously, since it only reads special folder paths, the favourites and
                // the drive list.
                return MyComputerRootChildren(node);
            case NodeType.Library:
            case NodeType.Folder:
                // Both Library and Folder derive their folders from track paths rather than from
                // the disk.
                return await Task.Run(() => LibraryFolders(node), cancellationToken);
            case NodeType.PLSRoot:
            case NodeType.PLSFolder:
                // Reads the cached lists, so the result is only as fresh as the last
                // ReadPlaylistsAndFoldersAsync call.
                return PlaylistChildren(node);
            case NodeType.FavouriteRoot:
                // Three fixed leaves with translated titles and Id 0.
                return new ObservableCollection<MusicExplorerNodeItem>
                {
                    Leaf(node, NodeType.FavouriteArtistsRoot, TranslationHelper.GetString("FavouriteArtists"), 0),
                    Leaf(node, NodeType.FavouriteAlbumsRoot, TranslationHelper.GetString("FavouriteAlbums"), 0),
                    Leaf(node, NodeType.FavouriteTracksRoot, TranslationHelper.GetString("FavouriteTracks"), 0),
                };
            case NodeType.AlbumCollectionRoot:
                // Creates one leaf per album collection, sorted by display name ignoring case,
                // with the collection id as the node Id.
                return new ObservableCollection<MusicExplorerNodeItem>(ServiceLocator.Instance.AlbumViewBusiness.AlbumCollectionItems
                    .OrderBy(x => x.DisplayName, StringComparer.CurrentCultureIgnoreCase)
                    .Select(x => Leaf(node, NodeType.AlbumCollection, x.DisplayName, x.Id)));
            case NodeType.LibraryVolumeRoot:
            case NodeType.CollectionVolumeFolder:
                return VolumeChildren(node);
            case NodeType.PlayingHistoryRoot:
            case NodeType.PlayingHistoryYear:
            case NodeType.PlayingHistoryMonth:
                return await Task.Run(() => HistoryChildren(node), cancellationToken);
            case NodeType.WRRoot:
            case NodeType.PLSItem:
            case NodeType.AlbumCollection:
            case NodeType.Volume:
            case NodeType.PlayingHistoryDay:
                // These types never have a child level, so they get an empty collection.
                return new ObservableCollection<MusicExplorerNodeItem>();
            default:
                // Any other type is taken to be a level inside a root's structure.
                return await Task.Run(() => StructureChildren(node), cancellationToken);
        }
    }

    /// <summary>
    /// The tracks of a node of a root's structure: those whose fields equal the titles of the node and its
    /// parents below the root (a root stands for all tracks).
    /// </summary>
    public static IEnumerable<HeliumTrack> GetTracksByWhereStatement(MusicExplorerNodeItem node)
    {
        // Starts from all filtered tracks and narrows them once per ancestor. Node types without a
        // TrackKeys entry, such as Folder, add no condition.
        var tracks = NodeFilter.TracksFiltered;
        // The walk stops at the first IsRoot node, so the root itself adds no condition and a root
        // gets every filtered track.
        for (var item = node; item != null && !item.IsRoot; item = item.Parent)
        {
            if (!TrackKeys.TryGetValue(item.NodeType, out var key))
            {
                continue;
            }
            // A null title matches tracks whose field is null or empty, because both sides are
            // compared as empty text. For example, an Album node "Y" under an Artist node "X"
            // keeps the tracks with artist "X" and album "Y", compared in the current culture
            // ignoring case.
            var value = item.Title ?? string.Empty;
            tracks = tracks.Where(x => string.Equals(key(x) ?? string.Empty, value, StringComparison.CurrentCultureIgnoreCase));
        }
        // ToList runs the chained filters once, here, and returns a snapshot.
        return tracks.ToList();
    }

    /// <summary>The tracks in the folder <paramref name="path"/> and below it.</summary>
    public static IEnumerable<HeliumTrack> GetFolderTracks(string path)
    {
        // The trailing backslash stops "D:\Music" from matching "D:\Musical". Tracks in "D:\Music"
        // itself match by equality, and tracks in "D:\Music\Rock" match by prefix.
        var sub = path.EndsWith("\\") ? path : path + "\\";
        return NodeFilter.TracksFiltered
            .Where(x => x.Path != null && (x.Path.Equals(path, StringComparison.CurrentCultureIgnoreCase) || x.Path.StartsWith(sub, StringComparison.CurrentCultureIgnoreCase)))
            .ToList();
    }

    /// <summary>The tracks played in the year a PlayingHistoryYear node stands for (its Id).</summary>
    public static IEnumerable<HeliumTrack> GetPlayedYearTracks(MusicExplorerNodeItem node) =>
        PlayedTracks(x => x.Year == node.Id);

    /// <summary>The tracks played in the month of a PlayingHistoryMonth node (its Id; the year is its parent's).</summary>
    public static IEnumerable<HeliumTrack> GetPlayedMonthTracks(MusicExplorerNodeItem node) =>
        PlayedTracks(x => x.Year == node.Parent.Id && x.Month == node.Id);

    /// <summary>The tracks played on the day of a PlayingHistoryDay node (day, month and year up its parents).</summary>
    public static IEnumerable<HeliumTrack> GetPlayedDayTracks(MusicExplorerNodeItem node) =>
        PlayedTracks(x => x.Year == node.Parent.Parent.Id && x.Month == node.Parent.Id && x.Day == node.Id);

    private static IEnumerable<HeliumTrack> PlayedTracks(Func<DateTime, bool> playedOn)
    {
        // Collects the detail ids played on the chosen date into a set. A track played many times
        // is therefore returned once, and each lookup takes constant time. Tracks outside
        // TracksFiltered are dropped.
        var detailIds = new HashSet<int>(General.GetHistoryItems.Values.Where(x => playedOn(x.PlayedDate)).Select(x => x.DetailId));
        return NodeFilter.TracksFiltered.Where(x => detailIds.Contains(x.DetailId)).ToList();
    }

    private static ObservableCollection<MusicExplorerNodeItem> HistoryChildren(MusicExplorerNodeItem node)
    {
        // These are all the play dates in the history. The switch picks the part of the date that
        // names the next level and filters by the Ids of this node and its parents.
        var dates = General.GetHistoryItems.Values.Select(x => x.PlayedDate);
        IEnumerable<int> values;
        NodeType childType;
        switch (node.NodeType)
        {
            case NodeType.PlayingHistoryRoot:
                values = dates.Select(x => x.Year);
                childType = NodeType.PlayingHistoryYear;
                break;
            case NodeType.PlayingHistoryYear:
                values = dates.Where(x => x.Year == node.Id).Select(x => x.Month);
                childType = NodeType.PlayingHistoryMonth;
                break;
            // Reached only for PlayingHistoryMonth, the one remaining type that BuildChildrenAsync
            // sends here. The year comes from the parent's Id.
            default:
                values = dates.Where(x => x.Year == node.Parent.Id && x.Month == node.Id).Select(x => x.Day);
                childType = NodeType.PlayingHistoryDay;
                break;
        }
        // The distinct values, in ascending order, become the children, each with the number as
        // its Id. Months are titled with the current culture's month name, so Id 3 gives "March"
        // in English, while years and days show their number. The month lookups rely on the Id,
        // not the title.
        return new ObservableCollection<MusicExplorerNodeItem>(values.Distinct().OrderBy(x => x)
            .Select(x => Child(node, childType, childType == NodeType.PlayingHistoryMonth ? CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(x) : Text(x), x)));
    }

    private static ObservableCollection<MusicExplorerNodeItem> StructureChildren(MusicExplorerNodeItem node)
    {
        // Climbs to the top node, the one without a parent. Its type selects the structure in
        // RootNodes.
        var root = node;
        while (root.Parent != null)
        {
            root = root.Parent;
        }
        var structure = NewMusicExplorerSettings.Instance.RootNodes.FirstOrDefault(x => x.NodeType == root.NodeType)?.Childs;
        var result = new ObservableCollection<MusicExplorerNodeItem>();
        // There are no children when the root has no structure, when the node is at the last
        // level, or when the next level's type has no TrackKeys entry. For example, with Childs =
        // [root, Artist, Album], the root at Level 0 gets Artist children and an artist at Level 1
        // gets Album children. An album at Level 2 gets none, because 3 >= 3.
        if (structure == null || node.Level + 1 >= structure.Count || !TrackKeys.TryGetValue(structure[node.Level + 1], out var key))
        {
            return result;
        }
        var childType = structure[node.Level + 1];
        // Grouping ignores case, so "abc" and "ABC" form a single node. Tracks that lack the field
        // form one node with an empty title.
        var groups = GetTracksByWhereStatement(node)
            .GroupBy(x => key(x) ?? string.Empty, StringComparer.CurrentCultureIgnoreCase)
            .OrderBy(x => x.Key, StringComparer.CurrentCultureIgnoreCase);
        foreach (var group in groups)
        {
            result.Add(Child(node, childType, group.Key, ChildId(childType, group)));
        }
        return result;
    }

    /// <summary>Album nodes carry the album id, artist nodes the artist id, year nodes the year.</summary>
    private static int ChildId(NodeType type, IGrouping<string, HeliumTrack> tracks)
    {
        switch (type)
        {
            case NodeType.Album:
                // The group's first track supplies the album id. An album title shared by
                // different albums therefore yields one node carrying just one of their ids.
                return tracks.First().AlbumId;
            case NodeType.Artist:
            case NodeType.AlbumArtist:
                // Looks up the artist by name ignoring case. When nothing matches, the Id is 0.
                var artist = ServiceLocator.Instance.ArtistCache.GetItemByExpression(x => string.Equals(x.Value.ArtistName, tracks.Key, StringComparison.CurrentCultureIgnoreCase));
                return artist?.ArtistId ?? 0;
            default:
                // Year nodes parse back to their year because TrackKeys writes years as invariant
                // digits. Decades such as "1980-1989" and text keys give 0.
                return int.TryParse(tracks.Key, out var id) ? id : 0;
        }
    }

    private static ObservableCollection<MusicExplorerNodeItem> LibraryFolders(MusicExplorerNodeItem node)
    {
        // Depth is the number of segments in this node's path, and each child is the segment found
        // at that position in a track path. The Library node starts at segment 0.
        var depth = node.NodeType == NodeType.Library ? 0 : Segments(node.Path).Count;
        var folders = new SortedDictionary<string, string>(StringComparer.CurrentCultureIgnoreCase);
        // Below the library, only tracks inside this folder are scanned.
        var tracks = node.NodeType == NodeType.Library ? NodeFilter.TracksFiltered : GetFolderTracks(node.Path);
        foreach (var track in tracks)
        {
            if (string.IsNullOrEmpty(track.Path))
            {
                continue;
            }
            var segments = Segments(track.Path);
            // Tracks stored directly in this folder have no further segment and add no child.
            if (segments.Count <= depth)
            {
                continue;
            }
            // For example, node path "D:\Music" (depth 2) and track path "D:\Music\Rock\Live" give
            // the segments D:, Music, Rock and Live. The child is then titled "Rock" with path
            // "D:\Music\Rock". The case-insensitive sorted dictionary keeps one entry per name and
            // orders the result.
            var title = segments[depth];
            if (!folders.ContainsKey(title))
            {
                // At depth 0 the segment is itself the path, such as "D:" or "\\". Deeper paths
                // are built from this node's path.
                folders[title] = depth == 0 ? title : CombinePath(node.Path, title);
            }
        }
        // Children stays unset on these nodes, unlike Leaf nodes.
        return new ObservableCollection<MusicExplorerNodeItem>(folders.Select(x => new MusicExplorerNodeItem
        {
            NodeType = NodeType.Folder,
            Title = x.Key,
            Path = x.Value,
            Parent = node,
            Level = node.Level + 1,
        }));
    }

    /// <summary>
    /// The parts of a folder path as the tree shows them: "D:\Music" gives "D:", "Music"; a UNC path keeps its
    /// "\\" prefix as the first part ("\\srv\share" gives "\\", "srv", "share").
    /// </summary>
    private static List<string> Segments(string path)
    {
        var result = new List<string>();
        // Without this step, Split would drop the UNC prefix as empty entries. Keeping it lets
        // CombinePath("\\", "srv") rebuild "\\srv".
        if (path.StartsWith("\\\\"))
        {
            result.Add("\\\\");
            path = path.Substring(2);
        }
        // RemoveEmptyEntries drops the empty parts produced by doubled or trailing backslashes.
        result.AddRange(path.Split(new[] { '\\' }, StringSplitOptions.RemoveEmptyEntries));
        return result;
    }

    /// <summary>
    /// Avoids a doubled separator when the path already ends with one, as the "\\" prefix does.
    /// </summary>
    private static string CombinePath(string path, string name) => path.EndsWith("\\") ? path + name : path + "\\" + name;

    private static ObservableCollection<MusicExplorerNodeItem> MyComputerRootChildren(MusicExplorerNodeItem node)
    {
        var result = new ObservableCollection<MusicExplorerNodeItem>();
        foreach (var folder in new[] { Environment.SpecialFolder.MyMusic, Environment.SpecialFolder.Desktop, Environment.SpecialFolder.MyDocuments })
        {
            var path = Environment.GetFolderPath(folder);
            // A special folder that is not defined on this system returns an empty path and is
            // skipped.
            if (!string.IsNullOrEmpty(path))
            {
                // The title is the folder's last name, while Path keeps the full path.
                result.Add(DiskNode(node, NodeType.MyComputerSpecialFolder, System.IO.Path.GetFileName(path), path));
            }
        }
        foreach (var path in MyComputerFavouriteService.Instance.Favourites)
        {
            result.Add(DiskNode(node, NodeType.MyComputerFavourites, path, path));
        }
        foreach (var drive in DriveInfo.GetDrives())
        {
            // "C:\" is stored as "C:". DiskFolders appends the backslash again, because "C:" alone
            // means the current directory on that drive.
            var name = drive.Name.TrimEnd('\\');
            result.Add(DiskNode(node, NodeType.MyComputerDrive, name, name));
        }
        return result;
    }

    private static ObservableCollection<MusicExplorerNodeItem> DiskFolders(MusicExplorerNodeItem node, CancellationToken cancellationToken)
    {
        var result = new ObservableCollection<MusicExplorerNodeItem>();
        var path = node.Path.EndsWith(":") ? node.Path + "\\" : node.Path;
        try
        {
            foreach (var directory in Directory.EnumerateDirectories(path).OrderBy(x => x, StringComparer.CurrentCultureIgnoreCase))
            {
                // Checked between folders. The OperationCanceledException it throws is not caught
                // below and reaches the caller.
                cancellationToken.ThrowIfCancellationRequested();
                var child = DiskNode(node, NodeType.MyComputerFolder, System.IO.Path.GetFileName(directory), directory);
                // Probing costs one extra directory listing per child, so it happens only while
                // ExpandChildrens is set. The empty collection hides the expander.
                if (ExpandChildrens && !HasSubFolders(directory))
                {
                    child.Children = new ObservableCollection<MusicExplorerNodeItem>();
                }
                result.Add(child);
            }
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
            // A folder that cannot be read, or a drive that is not ready, is logged. The method
            // then returns the children gathered so far, which may be none.
            Log.Warning("ME: cannot read folder " + path + ": " + ex.Message);
        }
        return result;
    }

    private static bool HasSubFolders(string path)
    {
        try
        {
            return Directory.EnumerateDirectories(path).Any();
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
            // A folder that cannot be read counts as having no sub folders, so it shows no
            // expander.
            return false;
        }
    }

    /// <summary>
    /// MyComputerMode makes BuildChildrenAsync read this node's children from disk, whatever its
    /// type.
    /// </summary>
    private static MusicExplorerNodeItem DiskNode(MusicExplorerNodeItem parent, NodeType type, string title, string path) => new MusicExplorerNodeItem
    {
        MyComputerMode = true,
        NodeType = type,
        Title = title,
        Path = path,
        Parent = parent,
        Level = parent.Level + 1,
    };

    private static ObservableCollection<MusicExplorerNodeItem> PlaylistChildren(MusicExplorerNodeItem node)
    {
        // Folder id 0 stands for the playlist root, so top-level folders and playlists are the
        // ones filed under 0.
        var folderId = node.NodeType == NodeType.PLSFolder ? node.Id : 0;
        var result = new ObservableCollection<MusicExplorerNodeItem>();
        // Sub folders come first, then playlists, each sorted by name ignoring case.
        foreach (var folder in PlaylistFolders.Where(x => x.ParentFolderId == folderId).OrderBy(x => x.FolderName, StringComparer.CurrentCultureIgnoreCase))
        {
            result.Add(Child(node, NodeType.PLSFolder, folder.FolderName, folder.FolderId));
        }
        foreach (var playlist in Playlists.Where(x => x.FolderId == folderId).OrderBy(x => x.Name, StringComparer.CurrentCultureIgnoreCase))
        {
            result.Add(Leaf(node, NodeType.PLSItem, playlist.Name, playlist.PlaylistId));
        }
        return result;
    }

    /// <summary>Collections are the volumes without a parent; a collection's children are its volumes.</summary>
    private static ObservableCollection<MusicExplorerNodeItem> VolumeChildren(MusicExplorerNodeItem node)
    {
        // At the volume root, volumes with ParentId 0 become expandable collection folders. Inside
        // a collection, its volumes become leaves.
        var parentId = node.NodeType == NodeType.CollectionVolumeFolder ? node.Id : 0;
        var type = node.NodeType == NodeType.CollectionVolumeFolder ? NodeType.Volume : NodeType.CollectionVolumeFolder;
        var volumes = ServiceLocator.Instance.CollectionVolumeCache.CollectionVolume.Values
            .Where(x => x.ParentId == parentId)
            .OrderBy(x => x.Name, StringComparer.CurrentCultureIgnoreCase);
        return new ObservableCollection<MusicExplorerNodeItem>(volumes.Select(x =>
        {
            var child = type == NodeType.Volume ? Leaf(node, type, x.Name, x.Id) : Child(node, type, x.Name, x.Id);
            child.Path = x.Path;
            return child;
        }));
    }

    /// <summary>
    /// Level is one below the parent's. StructureChildren uses it to pick the next structure level.
    /// </summary>
    private static MusicExplorerNodeItem Child(MusicExplorerNodeItem parent, NodeType type, string title, int id) => new MusicExplorerNodeItem
    {
        NodeType = type,
        Title = title,
        Id = id,
        Parent = parent,
        Level = parent.Level + 1,
    };

    /// <summary>A node without children (its expander is hidden).</summary>
    private static MusicExplorerNodeItem Leaf(MusicExplorerNodeItem parent, NodeType type, string title, int id)
    {
        var node = Child(parent, type, title, id);
        node.Children = new ObservableCollection<MusicExplorerNodeItem>();
        return node;
    }

    /// <summary>
    /// Uppercases the first UTF-16 character in the current culture. Null or empty values give an
    /// empty key, which groups the tracks that lack the field.
    /// </summary>
    private static string FirstLetter(string value) =>
        string.IsNullOrEmpty(value) ? string.Empty : value.Substring(0, 1).ToUpper(CultureInfo.CurrentCulture);

    /// <summary>
    /// 1987 gives "1980-1989".
    /// </summary>
    private static string DecadeRange(int year)
    {
        var decade = NearestTenth(year);
        return $"{decade}-{decade + 9}";
    }

    /// <summary>
    /// Writes invariant digits without separators, so ChildId can parse year keys back into
    /// numbers.
    /// </summary>
    private static string Text(int value) => value.ToString(CultureInfo.InvariantCulture);
}
