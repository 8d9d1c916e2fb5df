/*
 * Writes tracks to a file in PLS layout. The file has a [playlist] header, then numbered File,
 * Title and Length lines for each track, then NumberOfEntries and Version lines. Titles come from
 * the shared tag-to-string service. Any failure is shown to the user, logged, and returned as
 * false rather than thrown.
 */
using System.Text;
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Interfaces.Models;
using Helium.Abstractions.Interfaces.TagToFilename;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Interfaces;


namespace Helium.App.Classes;

public class PlsExporter : IPlaylistExport
{
    public bool ExportPlaylist(string filename, bool relativePath, IEnumerable<INeonTrack> tracks,
        bool extendedInformation = true)
    {
        string basePath = Path.GetDirectoryName(filename);
        var sb = new StringBuilder();
        sb.AppendLine("[playlist]");
        ITagToString tagConverter = ServiceLocator.Instance.TagToString;
        string template = "{{track}} - {{artist}} - {{title}}";

        // Entries are numbered from 1. With three tracks, the loop writes File1 to File3 and
        // NumberOfEntries=3.
        int i = 1;

        try
        {
            foreach (INeonTrack track in tracks)
            {
                if (relativePath)
                {
                    // Relative paths are taken against the folder of the playlist file itself.
                    string relativeFilename = PathUtil.GetRelativePath(track.FullFilename, basePath);
                    sb.Append($"File{i}={relativeFilename}");
                    sb.AppendLine("");
                }
                else
                {
                    sb.Append($"File{i}={track.FullFilename}");
                    sb.AppendLine("");
                }

                string filenameTemplate= tagConverter.ApplyStringTemplate(track,template, true);
                sb.Append($"Title{i}={filenameTemplate}");
                sb.AppendLine("");
                sb.Append($"Length{i}={track.Songlength}");
                sb.AppendLine("");

                i++;
            }

            // Count() walks tracks a second time, so the entry count matches only if the sequence
            // yields the same items again.
            sb.Append($"NumberOfEntries={tracks.Count()}");
            sb.AppendLine("");
            sb.AppendFormat("Version=2");
            File.WriteAllText(filename, sb.ToString(), Encoding.UTF8);
            return true;
        }
        catch (Exception ex)
        {
            System.Windows.MessageBox.Show("Could not export playlist: " + ex.Message);
            ServiceLocator.Instance.Log.Warning("Could not export playlist: " + ex.Message + "\n" + ex.StackTrace);
            return false;
        }
    }
}
