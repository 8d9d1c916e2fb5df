/*
 * Writes a sequence of tracks to a PLS playlist file. The whole text is built in memory: a header,
 * then a numbered File, Title and Length entry for each track, then the entry count and version.
 * It is written as UTF-8 in a single call. Failures are shown to the user, logged, and reported by
 * returning false.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Interfaces;
using Helium.Abstractions.Interfaces.Models;

namespace Helium.App.Classes
{
    public class PLSExporter : IPlaylistExport
    {
        public bool ExportPlaylist(string filename,
            bool relativePath, IEnumerable<INeonTrack> tracks, bool extendedInformation = true)
        {
            // Directory of the output file, used as the base when relative track paths are
            // computed.
            string path = Path.GetDirectoryName(filename);
            StringBuilder output = new StringBuilder();
            output.AppendLine("[playlist]");
            var ttos = ServiceLocator.Instance.TagToString;
            string customTemplate = "{{track}} - {{artist}} - {{title}}";

            // PLS entries are numbered from 1, so the first track yields File1, Title1 and
            // Length1.
            int num = 1;

            try
            {


                foreach (var track in tracks)
                {
                    if (relativePath)
                    {
                        string relPath = PathUtil.GetRelativePath(track.FullFilename, path, false);
                        output.AppendFormat("File{0}={1}", num, relPath);
                        output.AppendLine("");
                    }
                    else
                    {
                        output.AppendFormat("File{0}={1}", num, track.FullFilename);
                        output.AppendLine("");
                    }

                    var title = ttos.ApplyStringTemplate(track, customTemplate, true);
                    output.AppendFormat("Title{0}={1}", num, title);
                    output.AppendLine("");
                    output.AppendFormat("Length{0}={1}", num, track.Songlength);
                    output.AppendLine("");

                    num++;
                }

                // Enumerates tracks again to count them; for three tracks this writes
                // NumberOfEntries=3 after Length3.
                output.AppendFormat("NumberOfEntries={0}", tracks.Count());
                output.AppendLine("");
                output.AppendFormat("Version=2");
                // Nothing is written until every entry is built, so an exception inside the loop
                // leaves any existing file unchanged.
                File.WriteAllText(filename, output.ToString(), Encoding.UTF8);


                return true;
            }
            catch (Exception ex)
            {
                // Any exception from building or writing ends up here, and the method then falls
                // through to return false.
                MessageBox.Show("Could not export playlist: " + ex.Message);
                ServiceLocator.Instance.Log.Warning("Could not export playlist: " + ex.Message + "\n" + ex.StackTrace);
            }

            return false;

        }

    }
}
