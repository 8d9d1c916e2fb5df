/*
 * A lazily built tree of artist groupings. Reading Children on a node loads and caches its child
 * nodes once, choosing what to load from its Level. A Level -1 node lists the artists in
 * ArtistViewModel that match its NodeType and Title or Id, as Level 1 nodes. A Level 1 artist node
 * splits that artist's albums into Level 2 subgroup nodes, using the global ArtistSubGroup
 * setting. A Level 2 node lists its albums as Level 3 leaf nodes, querying through Parent.Artist.
 * Both subgroup steps sort ascending or descending by the global ArtistSubGroupingDescending flag.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Runtime.CompilerServices;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Models;
using Helium.App.Models.Types;
using Helium.App.ViewModels;
using Helium.Models;

namespace Helium.App.UserControls;

public class GroupedArtistNodeItem : INotifyPropertyChanged
{
    #region Managers

    /// <summary>
    /// Every child built in this class gets its creating node as Parent. The Level 2 album queries
    /// read Parent.Artist, so a subgroup node only works under an artist node.
    /// </summary>
    public GroupedArtistNodeItem? Parent { get; set; }
    
    #endregion
    
    #region Fields
    
    /// <summary>
    /// Set only on the Level 1 artist nodes made by GetNodesForLevel0. Subgroup and album nodes are
    /// created with null.
    /// </summary>
    public HeliumArtist? Artist { get; set; }
    /// <summary>
    /// Read only by the artist loaders of a Level -1 node. Child nodes created here never receive
    /// it.
    /// </summary>
    public ArtistViewVm? ArtistViewModel { get; set; }
    private string _title = null!;
    private int _level;
    private bool _isExpanded;
    private bool _hasChildren;
    /// <summary>
    /// Null means not loaded yet. The Children getter fills it on first read, and again after it is
    /// set back to null.
    /// </summary>
    private ObservableCollection<GroupedArtistNodeItem>? _children;
    
    #endregion
    
    public string? SortName { get; set; }
    public string? Path { get; set; }
    public bool IsRoot { get; set; }
    public NodeType NodeType { get; set; }
    /// <summary>
    /// The meaning depends on the node. It holds the artist id for artist nodes, the release type
    /// or year for those subgroups, and the album id for album nodes. Subgroups keyed by text
    /// (genre, label, track properties) hold -1 and are matched by Title instead.
    /// </summary>
    public int Id { get; set; }
    /// <summary>
    /// Set to the number of child nodes loaded, whatever their kind. Assigning it raises no change
    /// notification.
    /// </summary>
    public int ArtistCount { get; set; }

    #region Properties

    public string Title
    {
        get => _title;
        set
        {
            _title = value;
            OnPropertyChanged();
        }
    }

    public int Level
    {
        get => _level;
        set
        {
            _level = value;
            OnPropertyChanged();
        }
    }

    public bool IsExpanded
    {
        get => _isExpanded;
        set
        {
            _isExpanded = value;
            OnPropertyChanged();
        }
    }

    public bool HasChildren
    {
        get => _hasChildren;
        set
        {
            _hasChildren = value;
            OnPropertyChanged();
        }
    }

    #endregion
    #region Logic

    /// <summary>
    /// Level -1 is the root level whose children are Level 1 artists. Levels 0 and 3, and any other
    /// value, give an empty list, so album nodes are leaves.
    /// </summary>
    private List<GroupedArtistNodeItem> LoadItemsForNode()
    {
        return Level switch
        {
            -1 => GetNodesForLevel0(),
            1 => GetNodesForLevel1(),
            2 => GetNodesForLevel2(),
            _ => []
        };
    }

    /// <summary>
    /// One artist node per matching artist. Title and Path both carry the artist name, and Artist
    /// is kept so that node can later query its own albums.
    /// </summary>
    private List<GroupedArtistNodeItem> GetNodesForLevel0()
    {
        var nodes = new List<GroupedArtistNodeItem>();
        foreach (var artist in GetArtistsByNodeType())
        {
            var node = new GroupedArtistNodeItem
            {
                NodeType = NodeType.Artist,
                Parent = this,
                IsRoot = false,
                Level = 1,
                Title = artist.ArtistName,
                Path = artist.ArtistName,
                Id = artist.ArtistId,
                Artist = artist
            };

            nodes.Add(node);
        }

        return nodes;
    }

    /// <summary>
    /// The global setting is read when this artist node is first expanded, and the result is
    /// cached. GetNodesForLevel2 reads the same setting again when a subgroup is expanded, to
    /// decide whether Title or Id is the match key. The setting must therefore agree at both
    /// points.
    /// </summary>
    private List<GroupedArtistNodeItem> GetNodesForLevel1()
    {
        return HeliumGlobal.Instance.ArtistSubGroup switch
        {
            ArtistSubGroup.ReleaseType => GetReleaseTypeNodes(),
            ArtistSubGroup.ReleaseYear => GetReleaseYearNodes(),
            ArtistSubGroup.Genre => GetGenreNodes(),
            ArtistSubGroup.Publisher => GetPublisherNodes(),
            ArtistSubGroup.Mood => GetNodesByProperty("Mood", NodeType.Mood),
            ArtistSubGroup.Preference => GetNodesByProperty("Preference", NodeType.Preference),
            ArtistSubGroup.Tempo => GetNodesByProperty("Tempo", NodeType.Tempo),
            ArtistSubGroup.Situation => GetNodesByProperty("Situation", NodeType.Situation),
            ArtistSubGroup.PartOfSeries => GetNodesByProperty("PartOfSeries", NodeType.PartOfSeries),
            ArtistSubGroup.Custom1 => GetNodesByProperty("Custom1", NodeType.Custom1),
            ArtistSubGroup.Custom2 => GetNodesByProperty("Custom2", NodeType.Custom2),
            ArtistSubGroup.Custom3 => GetNodesByProperty("Custom3", NodeType.Custom3),
            ArtistSubGroup.Custom4 => GetNodesByProperty("Custom4", NodeType.Custom4),
            ArtistSubGroup.Custom5 => GetNodesByProperty("Custom5", NodeType.Custom5),
            ArtistSubGroup.Custom6 => GetNodesByProperty("Custom6", NodeType.Custom6),
            ArtistSubGroup.Custom7 => GetNodesByProperty("Custom7", NodeType.Custom7),
            ArtistSubGroup.Custom8 => GetNodesByProperty("Custom8", NodeType.Custom8),
            ArtistSubGroup.Custom9 => GetNodesByProperty("Custom9", NodeType.Custom9),
            ArtistSubGroup.Custom10 => GetNodesByProperty("Custom10", NodeType.Custom10),
            _ => []
        };
    }
    
    
    #region GetReleaseTypeNodes()

    private List<GroupedArtistNodeItem> GetReleaseTypeNodes()
    {
        var nodes = new List<GroupedArtistNodeItem>();
        // DistinctBy keeps the first album's ReleaseTypeString for each ReleaseType. That numeric
        // ReleaseType becomes the node Id, which GetAlbumsByReleaseTypes later compares against.
        var releaseTypes = ServiceLocator.Instance.AlbumViewBusiness.GetAlbumsFromArtistSync(Artist!)
            .Select(x => new { x.ReleaseTypeString, x.ReleaseType })
            .DistinctBy(x => x.ReleaseType);
        
        var sorted = HeliumGlobal.Instance.ArtistSubGroupingDescending 
            ? releaseTypes.OrderByDescending(x => x.ReleaseType) 
            : releaseTypes.OrderBy(x => x.ReleaseType);

        foreach (var item in sorted)
        {
            var title = item.ReleaseTypeString;
            var id = item.ReleaseType;

            nodes.Add(InternalCreateItem(title, id, NodeType.ReleaseType));
        }
        
        return nodes;
    }

    #endregion
    #region GetReleaseYearNodes()

    private List<GroupedArtistNodeItem> GetReleaseYearNodes()
    {
        var nodes = new List<GroupedArtistNodeItem>();
        // The year's string form is the title and the number is the Id. The final order is set by
        // the sort just below, which reorders this OrderBy.
        var releaseYears = ServiceLocator.Instance.AlbumViewBusiness.GetAlbumsFromArtistSync(Artist!)
            .Select(x => new { Title = x.ReleaseYear.ToString(), Id = x.ReleaseYear })
            .DistinctBy(x => x.Id)
            .OrderBy(x => x.Id);
        
        var sorted = HeliumGlobal.Instance.ArtistSubGroupingDescending 
            ? releaseYears.OrderByDescending(x => x.Id) 
            : releaseYears.OrderBy(x => x.Id);

        foreach (var item in sorted)
        {
            var title = item.Title;
            var id = item.Id;

            nodes.Add(InternalCreateItem(title, id, NodeType.RelYear));
        }
        
        return nodes;
    }
    
    #endregion
    #region GetGenreNodes()

    private List<GroupedArtistNodeItem> GetGenreNodes()
    {
        var nodes = new List<GroupedArtistNodeItem>();
        // Genres are keyed by text only. Id is -1, and GetAlbumsByGenre matches AlbumGenre against
        // the node's Title.
        var genres = ServiceLocator.Instance.AlbumViewBusiness.GetAlbumsFromArtistSync(Artist!)
            .Select(x => new { Title = x.AlbumGenre, Genre = x.AlbumGenre })
            .DistinctBy(x => x.Genre);
        
        var sorted = HeliumGlobal.Instance.ArtistSubGroupingDescending 
            ? genres.OrderByDescending(x => x.Genre) 
            : genres.OrderBy(x => x.Genre);

        foreach (var item in sorted)
        {
            var title = item.Title;
            nodes.Add(InternalCreateItem(title, -1, NodeType.Genre));
        }
        
        return nodes;
    }
    
    #endregion
    #region GetPublisherNodes()

    private List<GroupedArtistNodeItem> GetPublisherNodes()
    {
        var nodes = new List<GroupedArtistNodeItem>();
        // Label nodes work like genre nodes. The label text becomes Title, and
        // GetAlbumsByPublisher matches AlbumLabel against it.
        var publishers = ServiceLocator.Instance.AlbumViewBusiness.GetAlbumsFromArtistSync(Artist!).Select(x => x.AlbumLabel).DistinctBy(x => x).OrderBy(x => x);
        var sorted = HeliumGlobal.Instance.ArtistSubGroupingDescending 
            ? publishers.OrderByDescending(x => x) 
            : publishers.OrderBy(x => x);

        foreach (var item in sorted)
        {
            nodes.Add(InternalCreateItem(item, -1, NodeType.Label));
        }
        
        return nodes;
    }
    
    #endregion
    #region GetNodesByProperty()

    /// <summary>
    /// Uses Dynamic LINQ with the property name spliced into the expression. For example, "Mood"
    /// becomes "Value.Mood". The query keeps the cached tracks whose AlbumId belongs to this
    /// artist's albums, projects that property as a string, and removes duplicates. The order of
    /// the result is decided later in GetGenericLevel1Nodes.
    /// </summary>
    private List<GroupedArtistNodeItem> GetNodesByProperty(string propName, NodeType nodeType)
    {
        var albumSvc = ServiceLocator.Instance.AlbumViewBusiness;
        var tracks = ServiceLocator.Instance.TracksCache;
        var albums = albumSvc.GetAlbumsFromArtistSync(Artist!);
        // Deferred sequence of the artist's album ids. The Contains call in the query below tests
        // each track against it.
        var albumIds = albums.Select(x => x.AlbumId);
        var items = tracks.Data.AsQueryable()
            .Where(x => albumIds.Contains(x.Value.AlbumId))
            .OrderBy($"Value.{propName}")
            .Select<string?>($"Value.{propName}")
            .Distinct();

        return GetGenericLevel1Nodes(items, nodeType);
    }

    #endregion
    #region GetGenericLevel1Nodes()

    /// <summary>
    /// The ascending or descending sort is applied after Distinct. This sort alone fixes the order
    /// the nodes are added in.
    /// </summary>
    private List<GroupedArtistNodeItem> GetGenericLevel1Nodes(IQueryable<string?> items, NodeType nodeType)
    {
        var nodes = new List<GroupedArtistNodeItem>();
        var sorted = HeliumGlobal.Instance.ArtistSubGroupingDescending 
            ? items.OrderByDescending(x => x) 
            : items.OrderBy(x => x);

        foreach (var item in sorted)
        {
            nodes.Add(InternalCreateItem(item!, -1, nodeType));
        }

        return nodes;
    }

    #endregion
    #region InternalCreateItem()

    /// <summary>
    /// Builds a Level 2 subgroup node. Artist is null, so this node's own album lookups go through
    /// Parent.Artist instead.
    /// </summary>
    private GroupedArtistNodeItem InternalCreateItem(string title, int id, NodeType nodeType)
    {
        return new GroupedArtistNodeItem
        {
            NodeType = nodeType,
            Parent = this,
            IsRoot = false,
            Level = 2,
            Title = title,
            Path = title,
            Id = id,
            Artist = null
        };
    }

    #endregion
    #region GetNodesForLevel2()

    /// <summary>
    /// Mirrors GetNodesForLevel1 case by case. Each subgroup kind is paired with the album query
    /// that reads the same key (Id or Title) that its level 1 builder stored.
    /// </summary>
    private List<GroupedArtistNodeItem> GetNodesForLevel2()
    {
        return HeliumGlobal.Instance.ArtistSubGroup switch
        {
            ArtistSubGroup.ReleaseType => GetAlbumsByReleaseTypes(),
            ArtistSubGroup.ReleaseYear => GetAlbumsByReleaseYear(),
            ArtistSubGroup.Genre => GetAlbumsByGenre(),
            ArtistSubGroup.Publisher => GetAlbumsByPublisher(),
            ArtistSubGroup.Mood => GetAlbumsByProp("Mood"),
            ArtistSubGroup.Preference => GetAlbumsByProp("Preference"),
            ArtistSubGroup.Tempo => GetAlbumsByProp("Tempo"),
            ArtistSubGroup.Situation => GetAlbumsByProp("Situation"),
            ArtistSubGroup.PartOfSeries => GetAlbumsByProp("PartOfSeries"),
            ArtistSubGroup.Custom1 => GetAlbumsByProp("Custom1"),
            ArtistSubGroup.Custom2 => GetAlbumsByProp("Custom2"),
            ArtistSubGroup.Custom3 => GetAlbumsByProp("Custom3"),
            ArtistSubGroup.Custom4 => GetAlbumsByProp("Custom4"),
            ArtistSubGroup.Custom5 => GetAlbumsByProp("Custom5"),
            ArtistSubGroup.Custom6 => GetAlbumsByProp("Custom6"),
            ArtistSubGroup.Custom7 => GetAlbumsByProp("Custom7"),
            ArtistSubGroup.Custom8 => GetAlbumsByProp("Custom8"),
            ArtistSubGroup.Custom9 => GetAlbumsByProp("Custom9"),
            ArtistSubGroup.Custom10 => GetAlbumsByProp("Custom10"),
            _ => []
        };
    }
    #endregion
    #region GetAlbumsByReleaseTypes()

    /// <summary>
    /// Parent is the Level 1 artist node. The Id holds the release type stored by
    /// GetReleaseTypeNodes.
    /// </summary>
    private List<GroupedArtistNodeItem> GetAlbumsByReleaseTypes()
    {
        var albums = ServiceLocator.Instance.AlbumViewBusiness.GetAlbumsFromArtistSync(Parent!.Artist!).AsQueryable()
            .Where(x => x.ReleaseType == Id)
            .Select(x => new AlbumInfoPayload(x.AlbumName, x.AlbumId));

        return GenerateSubGroup(albums);
    }

    #endregion
    #region GetAlbumsByReleaseYear()

    /// <summary>
    /// For example, a node with Id 1998 yields each of the parent artist's albums whose ReleaseYear
    /// is 1998.
    /// </summary>
    private List<GroupedArtistNodeItem> GetAlbumsByReleaseYear()
    {
        var albums = ServiceLocator.Instance.AlbumViewBusiness.GetAlbumsFromArtistSync(Parent!.Artist!).AsQueryable()
            .Where(x => x.ReleaseYear == Id)
            .Select(x => new AlbumInfoPayload(x.AlbumName, x.AlbumId));

        return GenerateSubGroup(albums);
    }
    
    #endregion
    #region GetAlbumsByGenre()

    private List<GroupedArtistNodeItem> GetAlbumsByGenre()
    {
        var albums = ServiceLocator.Instance.AlbumViewBusiness.GetAlbumsFromArtistSync(Parent!.Artist!).AsQueryable()
            .Where(x => x.AlbumGenre == Title)
            .Select(x => new AlbumInfoPayload(x.AlbumName, x.AlbumId));

        return GenerateSubGroup(albums);
    }
    
    #endregion
    #region GetAlbumsByPublisher()

    private List<GroupedArtistNodeItem> GetAlbumsByPublisher()
    {
        var albums = ServiceLocator.Instance.AlbumViewBusiness.GetAlbumsFromArtistSync(Parent!.Artist!).AsQueryable()
            .Where(x => x.AlbumLabel == Title)
            .Select(x => new AlbumInfoPayload(x.AlbumName, x.AlbumId));

        return GenerateSubGroup(albums);
    }
    
    #endregion
    #region GetAlbumsByProp

    private List<GroupedArtistNodeItem> GetAlbumsByProp(string propName)
    {
        var config = TypeProviderService.GetConfig();
        var albumSvc = ServiceLocator.Instance.AlbumViewBusiness;
        var tracks = ServiceLocator.Instance.TracksCache;
        var albums = albumSvc.GetAlbumsFromArtistSync(Parent!.Artist!);
        var albumIds = albums.Select(x => x.AlbumId);
        var grouped = tracks.Data.AsQueryable()
            .Where(config, "@1.Contains(Value.AlbumId) && Value." + propName + " == @0", Title, albumIds)
            .GroupBy(config, "Value.AlbumId", "it")
            .Select<AlbumInfoPayload>(config, "new AlbumInfoPayload(it.First().Value.Album, Key)")
            .OrderBy(config, "AlbumName");

        return GenerateSubGroup(grouped);
    }

    #endregion
    #region GenerateSubGroup()

    /// <summary>
    /// Turns each album payload into a Level 3 album node. LoadItemsForNode returns nothing for
    /// Level 3, so these nodes have no children.
    /// </summary>
    private List<GroupedArtistNodeItem> GenerateSubGroup(IQueryable<AlbumInfoPayload> albums)
    {
        var nodes = new List<GroupedArtistNodeItem>();

        foreach (var item in albums)
        {
            var node = new GroupedArtistNodeItem
            {
                NodeType = NodeType.Album,
                Parent = this,
                IsRoot = false,
                Level = 3,
                Title = item.AlbumName!,
                Path = item.AlbumName,
                Id = item.AlbumId,
                Artist = null
            };

            nodes.Add(node);
        }

        return nodes;
    }

    #endregion
    #region GetArtistsByNodeType()

    /// <summary>
    /// Chooses the artist filter from this root node's NodeType. Any other NodeType gives no
    /// artists.
    /// </summary>
    private IEnumerable<HeliumArtist> GetArtistsByNodeType()
    {
        return NodeType switch
        {
            NodeType.ArtistFirstLetter => LoadItemsForNodeArtistLetter(),
            NodeType.Country => LoadItemsForNodeCountry(),
            NodeType.Disbanded => LoadItemsForNodeDisbanded(),
            NodeType.Formed => LoadItemsForNodeFormed(),
            NodeType.Rating => LoadItemsForNodeRating(),
            NodeType.TotalTracks => LoadItemsForNodeTotalItems(),
            _ => []
        };
    }
    #endregion

    #region LoadItemsForNodeArtistLetter()

    private IEnumerable<HeliumArtist> LoadItemsForNodeArtistLetter()
    {
        // Uses the string overload of StartsWith, which compares culture-sensitively. For example,
        // Title "B" matches every name beginning with "B".
        return ArtistViewModel!.Artists.Where(x => x.ArtistName.StartsWith(Title)).OrderBy(x => x.ArtistName);
    }

    #endregion
    #region LoadItemsForNodeCountry()

    private IEnumerable<HeliumArtist> LoadItemsForNodeCountry()
    {
        // Equals here is an exact, case-sensitive comparison with the node's Title. The country,
        // disbanded, formed and rating filters all behave the same way.
        return ArtistViewModel!.Artists.Where(x => x.Country.Equals(Title)).OrderBy(x => x.ArtistName);
    }

    #endregion
    #region LoadItemsForNodeDisbanded()

    private IEnumerable<HeliumArtist> LoadItemsForNodeDisbanded()
    {
        return ArtistViewModel!.Artists.Where(x => x.FormattedDisbandedString.Equals(Title)).OrderBy(x => x.ArtistName);
    }

    #endregion
    #region LoadItemsForNodeFormed()

    private IEnumerable<HeliumArtist> LoadItemsForNodeFormed()
    {
        return ArtistViewModel!.Artists.Where(x => x.FormattedFormedString.Equals(Title)).OrderBy(x => x.ArtistName);
    }

    #endregion
    #region LoadItemsForNodeRating()

    private IEnumerable<HeliumArtist> LoadItemsForNodeRating()
    {
        return ArtistViewModel!.Artists.Where(x => x.RatingText.Equals(Title)).OrderBy(x => x.ArtistName);
    }

    #endregion
    #region LoadItemsForNodeTotalItems()

    private IEnumerable<HeliumArtist> LoadItemsForNodeTotalItems()
    {
        // Matches on Id rather than Title. Every match has the same TotalItems, and OrderBy is
        // stable, so the artists keep their order from the Artists list.
        return ArtistViewModel!.Artists.Where(x => x.TotalItems == Id).OrderBy(x => x.TotalItems);
    }

    #endregion

    #endregion

    /// <summary>
    /// Loading is lazy. The first read builds and caches the children, and later reads return the
    /// cached list.
    /// </summary>
    public ObservableCollection<GroupedArtistNodeItem> Children
    {
        get
        {
            if (_children == null)
            {
                // Any exception thrown while loading leaves an empty cached list, so later reads
                // do not retry.
                try
                {
                    #region Load Child nodes

                    var levelItems = LoadItemsForNode();
                    _children = new ObservableCollection<GroupedArtistNodeItem>(levelItems);
                    // HasChildren is updated only here. It stays false until Children is first
                    // read, and setting it raises a change notification.
                    HasChildren = _children.Count > 0;
                    ArtistCount = levelItems.Count;

                    #endregion
                }
                catch (Exception)
                {
                    _children = [];
                    HasChildren = _children.Count > 0;
                    ArtistCount = 0;
                }
            }

            return _children ?? [];
        }
        set
        {
            // Assigning null makes the next read load the children again. Assigning a list
            // replaces the cache without updating HasChildren or ArtistCount.
            _children = value;
            OnPropertyChanged();
        }
    }

    public event PropertyChangedEventHandler? PropertyChanged;

    /// <summary>
    /// CallerMemberName fills in the name of the calling property setter, so each setter raises the
    /// event for itself.
    /// </summary>
    protected virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
