using System.Text;
using System.Windows;
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Interfaces.Models;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Interfaces;

namespace Helium.App.Classes;

/// <summary>
/// Writes tracks as an M3U playlist: UTF-8 for M3U8, else Latin-1. With extended information the file starts
/// with #EXTM3U and each entry has an #EXTINF line (length in seconds, "Artist - Title"). Relative paths are
/// taken from the playlist's own folder. Failures are shown and logged, and give false.
/// </summary>
public class M3UExporter : IPlaylistExport
{
    private readonly bool _utf8;

    public M3UExporter(bool utf8)
    {
        _utf8 = utf8;
    }

    public bool ExportPlaylist(string filename, bool relativePath, IEnumerable<INeonTrack> tracks, bool extendedInformation = true)
    {
        string baseDir = Path.GetDirectoryName(Path.GetFullPath(filename))!;
        var sb = new StringBuilder();
        try
        {
            if (extendedInformation)
                sb.AppendLine("#EXTM3U");

            foreach (INeonTrack track in tracks)
            {
                if (extendedInformation)
                    sb.AppendLine($"#EXTINF:{track.Songlength},{track.Artist} - {track.Title}");
                sb.AppendLine(relativePath ? Path.GetRelativePath(baseDir, track.FullFilename) : track.FullFilename);
            }

            File.WriteAllText(filename, sb.ToString(), _utf8 ? new UTF8Encoding(false) : Encoding.Latin1);
            return true;
        }
        catch (Exception ex)
        {
            MessageBox.Show("Could not export playlist: " + ex.Message);
            ServiceLocator.Instance.Resolve<IImLog>().Warning("Could not export playlist: " + ex.Message);
            return false;
        }
    }
}
