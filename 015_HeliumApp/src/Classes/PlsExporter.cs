/*
 * Writes a sequence of tracks to disk as a PLS playlist, building the whole text in memory and
 * writing it with a single call. Each track produces numbered File, Title and Length entries, and
 * the file ends with the entry count and a version line. A failure inside the write step is
 * reported to the user and to the log and becomes a false result instead of an exception.
 */
using System;
using System.IO;
using System.Text;
using System.Windows;
using System.Collections.Generic;
using System.Linq;
using Helium.Abstractions.Interfaces.Models;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Interfaces;

namespace Helium.App.Classes;

public class PlsExporter : IPlaylistExport
{
    /// <summary>
    /// Returns true once the file is written, and false when any step inside the try throws. With
    /// relativePath set, File entries are made relative to the folder that holds the playlist file.
    /// </summary>
    public bool ExportPlaylist(string filename, bool relativePath, IEnumerable<INeonTrack> tracks, bool extendedInformation = true)
    {
        var baseDir = Path.GetDirectoryName(filename)!;
        var stringBuilder = new StringBuilder();
        stringBuilder.AppendLine("[playlist]");
        var tagProcessor = ServiceLocator.Instance.TagToString;
        // This is not an interpolated string, so the doubled braces stay in the text and reach
        // ApplyStringTemplate unchanged.
        string titleFormat = "{{track}} - {{artist}} - {{title}}";
        // Entries are numbered from 1: two tracks give File1, Title1, Length1 and File2, Title2,
        // Length2, followed by NumberOfEntries=2.
        int count = 1;
        try
        {
            foreach (var track in tracks)
            {
                if (relativePath)
                {
                    // The path is computed against baseDir, which is the directory part of
                    // filename.
                    var relative = PathUtil.GetRelativePath(track.FullFilename, baseDir, false);
                    stringBuilder.Append($"File{count}={relative}");
                    stringBuilder.AppendLine("");
                }
                else
                {
                    stringBuilder.Append($"File{count}={track.FullFilename}");
                    stringBuilder.AppendLine("");
                }

                var title = tagProcessor.ApplyStringTemplate(track, titleFormat, true);
                stringBuilder.Append($"Title{count}={title}");
                stringBuilder.AppendLine("");

                stringBuilder.Append($"Length{count}={track.Songlength}");
                stringBuilder.AppendLine("");
                count++;
            }

            // For an empty sequence the file holds only the header, NumberOfEntries=0 and
            // Version=2.
            stringBuilder.Append($"NumberOfEntries={tracks.Count()}");
            stringBuilder.AppendLine("");
            // This last line is written with no trailing line break.
            stringBuilder.AppendFormat("Version=2");
            File.WriteAllText(filename, stringBuilder.ToString(), Encoding.UTF8);

            return true;
        }
        catch (Exception ex)
        {
            // Shows the error to the user and logs it together with the stack trace, then returns
            // false so the caller sees the failure without an exception.
            MessageBox.Show("Could not export playlist: " + ex.Message);
            ServiceLocator.Instance.Log.Warning("Could not export playlist: " + ex.Message + "\n" + ex.StackTrace);
            return false;
        }
    }
}
