using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace Helium.App.Classes
{
    /// <summary>
    /// Reads a .pls playlist (a web radio station's usual list): the FileN entries go to Files and the TitleN
    /// entries to Titles, each in the order of N. Files and Titles stay null until the first load.
    /// </summary>
    public class PlsPlaylistReader
    {
        private static readonly HttpClient Client = new() { Timeout = TimeSpan.FromSeconds(15) };

        public List<string> Files { get; private set; }
        public List<string> Titles { get; private set; }

        private void InternalParseData(IEnumerable<string> lines)
        {
            var files = new SortedDictionary<int, string>();
            var titles = new SortedDictionary<int, string>();

            foreach (var rawLine in lines)
            {
                var line = rawLine.Trim();
                var eq = line.IndexOf('=');
                if (eq <= 0) continue;

                var key = line[..eq].Trim();
                var value = line[(eq + 1)..].Trim();

                if (key.StartsWith("File", StringComparison.OrdinalIgnoreCase) && int.TryParse(key[4..], out var fileIndex))
                    files[fileIndex] = value;
                else if (key.StartsWith("Title", StringComparison.OrdinalIgnoreCase) && int.TryParse(key[5..], out var titleIndex))
                    titles[titleIndex] = value;
            }

            Files = new List<string>(files.Values);
            Titles = new List<string>(titles.Values);
        }

        public void LoadPlaylist(string playlist)
        {
            InternalParseData(File.ReadAllLines(playlist));
        }

        /// <summary>Downloads the playlist from a web address and reads it.</summary>
        public async Task LoadFromUrlAsync(string url)
        {
            var data = await Client.GetStringAsync(url);
            InternalParseData(data.Split('\n'));
        }
    }
}
