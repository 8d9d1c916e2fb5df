using Helium.App.Models.Types;
using Helium.App.ViewModels;
using Helium.Models;

namespace Helium.App.UserControls;

/// <summary>
/// A node of the grouped album list (GroupedAlbumViewModel): a group header (Level -1, no album) or an album
/// (NodeType.Album, Level 1) with the view model it came from.
/// </summary>
public class GroupedAlbumNodeItem
{
    public GroupedAlbumNodeItem? Parent { get; set; }
    public NodeType NodeType { get; set; }
    public bool IsRoot { get; set; }
    public int Level { get; set; }
    public string Title { get; set; } = null!;
    public string? Path { get; set; }
    public int Id { get; set; }
    public HeliumAlbum? Album { get; set; }
    public AlbumViewModel? AlbumViewModel { get; set; }
}
