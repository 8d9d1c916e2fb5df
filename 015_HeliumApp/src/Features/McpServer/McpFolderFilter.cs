/*
 * Selects the tracks stored directly in a folder, or anywhere below it, by comparing
 * backslash-separated paths case-insensitively under the current culture.
 */
using Helium.App.Models.Types;

namespace Helium.App.Features.McpServer;

public static class McpFolderFilter
{
    public static string Normalize(string folder)
    {
        // For example, " C:/Music/ " becomes "C:\Music".
        return folder.Trim().Replace('/', '\\').TrimEnd('\\');
    }

    public static IEnumerable<HeliumTrack> InFolder(IEnumerable<HeliumTrack> tracks, string folder, bool includeSubfolders)
    {
        string root = Normalize(folder);
        return tracks.Where(t => IsInFolder(t.Path, root, includeSubfolders));
    }

    private static bool IsInFolder(string path, string root, bool includeSubfolders)
    {
        if (string.IsNullOrEmpty(path))
        {
            return false;
        }
        string directory = path.TrimEnd('\\');
        if (directory.Equals(root, StringComparison.CurrentCultureIgnoreCase))
        {
            return true;
        }
        // Appending the separator stops root "C:\Music" from matching "C:\Music2".
        return includeSubfolders && directory.StartsWith(root + "\\", StringComparison.CurrentCultureIgnoreCase);
    }
}
