using System.Collections.Generic;

namespace Helium.App.Classes;

/// <summary>
/// Paths of music explorer nodes as the tree's PathSeparator writes them ("Artists|B|Bach").
/// </summary>
public static class NodeHelper
{
    /// <summary>The titles from the root down to the node, joined by "|"; empty for no node.</summary>
    public static string FullPath(MusicExplorerNodeItem node)
    {
        var parts = new List<string>();
        for (var item = node; item != null; item = item.Parent)
        {
            parts.Insert(0, item.Title);
        }
        return string.Join("|", parts);
    }
}
