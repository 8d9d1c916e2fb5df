using System.Text;
using Helium.Abstractions.Interfaces;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;

namespace Helium.App.Classes.Scripting.Tasks;

public static class FilesInPlaylistTask
{

    private static IImLog Log => ServiceLocator.Instance.Log;

    /// <summary>
    /// Returns the entry paths of an M3U, M3U8 or PLS playlist; a missing file or any other
    /// extension gives an empty result.
    /// </summary>
    public static IEnumerable<string> FilesInPlaylist(string playlist)
    {
        // Local file resolution is more lenient than the specification:
        //       Extended M3U, comments and other directives are ignored, and
        //       if the file is not found then relative playlist paths are searched upwards
        //       in the folders hierarchy (e.g. /Music; /tmp/Music; /home/foo/Music for path /Music)

        if (!File.Exists(playlist)) return Array.Empty<string>();

        var items = new List<string>();

        // Extension matching ignores case, so ".M3U" is handled like ".m3u".
        var extension = Path.GetExtension(playlist).ToLowerInvariant();
        if (extension == ".m3u" || extension == ".m3u8")
         {
             var folder = Path.GetDirectoryName(playlist);

             // Plain M3U is read as Latin-1 and M3U8 as UTF-8, following the usual convention for
             // the two extensions.
             var encoding = Encoding.GetEncoding("ISO-8859-1"); 
             if (extension == ".m3u8") encoding = Encoding.UTF8;

             var lines = File.ReadAllLines(playlist, encoding);
             foreach (var line in lines)
             {
                 // Lines starting with '#' are skipped, which covers both comments and extended
                 // M3U directives.
                 if (!line.StartsWith('#'))
                 {
                     // Paths that already exist as given are kept verbatim; only unknown paths go
                     // through resolution, which may still return a file that does not exist.
                     if (!File.Exists(line))
                     {
                         try
                         {
                             var fileNameParsed = ResolvePath(line, folder);
                             items.Add(fileNameParsed);
                        }
                        catch (ArgumentException)
                        {
                            Log.Warning($"Cannot import file {line}, playlist: {playlist}");
                         }
                         catch (Exception e)
                         {
                             Log.Warning($"Cannot import file {line}, playlist: {playlist}, {e.Message}");
                         }
                     }
                     else
                     {
                         items.Add(line);
                     }
                 }
             }
         }
        // Only non-extended PLS playlists are supported; but fallback attempts are implemented:
        // - see M3U notes above;
        // - entries designated numerically but not ordered (e.g. File17 comes before File16) or
        //   with missing entries (e.g. File1, File2, File6 ...) are parsed correctly, however in
        //   such cases the playlist is violating the PLS specification
        else if (extension == ".pls")
        {
            var folder = Path.GetDirectoryName(playlist);

            var lines = File.ReadAllLines(playlist);
            foreach (var line in lines)
            {
                // No need to explicitly check for NumberOfEntries line as it cannot match
                // the "File" starting string
                if (line.StartsWith("File", StringComparison.InvariantCultureIgnoreCase))
                {
                    // IndexOf returns -1 when there is no '=', so adding 1 makes the substring
                    // start at 0 and the whole line is taken.
                    var equalsPosition = line.IndexOf("=", StringComparison.InvariantCultureIgnoreCase) + 1;
                    var lineFile = line.Substring(equalsPosition);
                    // Unlike the M3U branch, resolution failures here are not caught and propagate
                    // to the caller.
                    if (!File.Exists(lineFile))
                    {
                        var lineFileParsed = ResolvePath(lineFile, folder);

                        items.Add(lineFileParsed);
                    }
                    else
                    {
                        items.Add(lineFile);
                    }
                }
            }
        }

        return items;
    }

    /// <summary>
    /// Turns a playlist entry into an absolute path relative to the playlist folder; for a
    /// root-relative entry that is not found, each ancestor folder is tried in turn.
    /// </summary>
    private static string ResolvePath(string path, string? basePath)
    {
        var filename = GeneralAppHelpers.GetAbsolutePath(path, basePath);

        // Without a base folder, with an existing file, or for drive-qualified and relative
        // entries, the helper's result is final.
        if (basePath is null || File.Exists(filename) || !IsRootRelative(path))
            return filename;

        // Removing the leading separator lets Path.Combine join it under each ancestor instead of
        // discarding the folder.
        var candidate = path.TrimStart(Path.DirectorySeparatorChar);
        var directory = new DirectoryInfo(basePath);

        while (directory is not null)
        {
            string fileInDir = Path.Combine(directory.FullName, candidate);
            if (File.Exists(fileInDir)) return fileInDir;

            directory = directory.Parent;
        }

        // When no ancestor contains the file, the unresolved absolute path is still returned.
        return filename;
    }

    /// <summary>
    /// A single leading separator counts as root-relative; a UNC path starting with two backslashes
    /// does not.
    /// </summary>
    private static bool IsRootRelative(string path) =>
        path.StartsWith(Path.DirectorySeparatorChar) && !path.StartsWith(@"\\");
}
