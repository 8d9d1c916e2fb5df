/*
 * Models an artist's relations as display items grouped by relation type, and keeps a graph of
 * artists keyed by id that can be expanded and recentered. SetData seeds the graph from the center
 * artist's groups. ExpandArtist later attaches groups to an existing node and adds newly seen
 * artists as leaf nodes with no groups. RecenterOn moves the center only to a node that already
 * has groups. Nodes are immutable records, so every change replaces the dictionary entry.
 */
using System.Collections.ObjectModel;
using Helium.Abstractions.Types;
using Helium.App.Dal;
using Helium.App.Models;
using Helium.App.Models.Types;

namespace Helium.App.ViewModels;

public class ArtistRelationItem
{
    public ArtistRelationItem()
    {
    }

    public HeliumArtist? Artist { get; init; }
    public string ArtistName { get; init; } = null!;
    public int ArtistId { get; init; }
    public bool IsInLibrary { get; init; }
    public int TrackCount { get; init; }
    public string ArtistPicturePath { get; init; } = null!;
    public string? Country { get; init; }
    public string? StatusText { get; init; }
    /// <summary>
    /// False both for the default empty Roles and for null.
    /// </summary>
    public bool HasRoles => !string.IsNullOrEmpty(Roles);

    public HeliumRelationTypes RelationType { get; init; }
    public string Roles { get; init; } = string.Empty;
}

public class ArtistRelationGroup
{
    public HeliumRelationTypes RelationType { get; init; }
    public string Title { get; init; } = null!;
    public List<ArtistRelationItem>? Artists { get; init; }

    public int Count => Artists?.Count ?? 0;
}

public sealed class ArtistRelationsGraph
{
    private readonly Dictionary<int, GraphNode> _nodes = new();

    public int CenterArtistId { get; private set; }

    public bool ContainsArtist(int artistId)
    {
        return _nodes.ContainsKey(artistId);
    }

    public GraphNode? GetNode(int artistId)
    {
        return _nodes.TryGetValue(artistId, out var node) ? node : null;
    }

    public IReadOnlyDictionary<int, GraphNode> Nodes => _nodes;

    public void SetData(ObservableCollection<ArtistRelationGroup> groups, ArtistRelationItem centerArtist)
    {
        // The graph is cleared before the null check, so null input leaves an empty graph that
        // still keeps the previous CenterArtistId.
        _nodes.Clear();

        if (groups == null || centerArtist == null)
            return;

        CenterArtistId = centerArtist.ArtistId;

        _nodes[centerArtist.ArtistId] = new GraphNode(centerArtist, groups.ToList());

        foreach (var group in groups)
        {
            if (group.Artists != null)
            {
                foreach (var artist in group.Artists)
                {
                    // The first entry wins: an artist listed in several groups keeps the item from
                    // its first group, and the center node added above is never replaced by a
                    // leaf.
                    if (!_nodes.ContainsKey(artist.ArtistId))
                    {
                        _nodes[artist.ArtistId] = new GraphNode(artist, null);
                    }
                }
            }
        }
    }

    public bool ExpandArtist(int artistId, List<ArtistRelationGroup> newGroups)
    {
        if (!_nodes.TryGetValue(artistId, out var node))
            return false;

        // Replaces any groups the node already had instead of merging them.
        _nodes[artistId] = node with { Groups = newGroups };

        foreach (var group in newGroups)
        {
            if (group.Artists != null)
            {
                foreach (var artist in group.Artists)
                {
                    if (!_nodes.ContainsKey(artist.ArtistId))
                    {
                        _nodes[artist.ArtistId] = new GraphNode(artist, null);
                    }
                }
            }
        }

        return true;
    }

    public bool RecenterOn(int artistId)
    {
        // Leaf nodes, whose Groups is null, must be expanded first; a node expanded with an empty
        // list still qualifies.
        if (!_nodes.TryGetValue(artistId, out var node) || node.Groups == null)
            return false;

        CenterArtistId = artistId;
        return true;
    }

    public void UpdateNodeItem(int artistId, ArtistRelationItem newItem)
    {
        if (!_nodes.TryGetValue(artistId, out var node))
            return;
        _nodes[artistId] = node with { Item = newItem };
    }

    public void Clear()
    {
        _nodes.Clear();
        // Zero marks that no artist is centered.
        CenterArtistId = 0;
    }

    public sealed record GraphNode(ArtistRelationItem Item, List<ArtistRelationGroup>? Groups);
}
