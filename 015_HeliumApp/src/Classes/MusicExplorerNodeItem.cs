using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Text.Json.Serialization;
using System.Threading;
using System.Threading.Tasks;
using Helium.App.Types;
using Helium.Models;

namespace Helium.App.Classes;

/// <summary>
/// A node of the music explorer tree, of the mini explorer and of the "my computer" folder tree. What it lists
/// follows from its NodeType, its Title/Id and those of its parents (see NodeBuilder). Children stay null until
/// the node is first expanded; the folder tree is saved to JSON, so Parent is left out and rebuilt after loading.
/// </summary>
public class MusicExplorerNodeItem : INotifyPropertyChanged
{
    private ObservableCollection<MusicExplorerNodeItem> _children;
    private bool _isExpanded;
    private string _title;

    public int Id { get; set; }

    public string Title
    {
        get => _title;
        set
        {
            _title = value;
            OnPropertyChanged(nameof(Title));
        }
    }

    /// <summary>The folder of a library, disk or favourite node.</summary>
    public string Path { get; set; }

    public NodeType NodeType { get; set; }

    public bool IsRoot { get; set; }

    /// <summary>-1 for the roots of the folder tree; otherwise the depth below the root (root = 0).</summary>
    public int Level { get; set; }

    /// <summary>True for nodes of the file system (drives and folders on disk), whose children are read from disk.</summary>
    public bool MyComputerMode { get; set; }

    [JsonIgnore]
    public MusicExplorerNodeItem Parent { get; set; }

    public ObservableCollection<MusicExplorerNodeItem> Children
    {
        get => _children;
        set
        {
            _children = value;
            OnPropertyChanged(nameof(Children));
            OnPropertyChanged(nameof(HasChildren));
        }
    }

    [JsonIgnore]
    public bool HasChildren => Children != null && Children.Count > 0;

    public bool IsExpanded
    {
        get => _isExpanded;
        set
        {
            _isExpanded = value;
            OnPropertyChanged(nameof(IsExpanded));
        }
    }

    /// <summary>
    /// Reads the children again (from the library, the playlists or the disk, by node type).
    /// </summary>
    public async Task ReloadChildrenAsync(CancellationToken cancellationToken = default)
    {
        var children = await NodeBuilder.BuildChildrenAsync(this, cancellationToken);
        foreach (var child in children)
        {
            child.Parent = this;
        }
        Children = children;
    }

    public override string ToString() => Title;

    public event PropertyChangedEventHandler PropertyChanged;

    protected virtual void OnPropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
