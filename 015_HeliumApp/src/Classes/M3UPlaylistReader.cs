/*
 * Splits an M3U file line by line into two lists: lines starting with '#' go whole into Titles,
 * and every other line, blank ones included, goes into Files.
 */
using System.Collections.Generic;
using System.IO;

namespace Helium.App.Classes
{
    public class M3UPlaylistReader
    {
        public List<string> Files { get; private set; }
        public List<string> Titles { get; private set; }

        private void InternalParseData(string[] lines)
        {
            // Each load replaces both lists.
            Files = [];
            Titles = [];

            foreach (var line in lines)
            {
                if (line.StartsWith('#'))
                {
                    Titles.Add(line);
                }
                else
                {
                    Files.Add(line);
                }
            }
        }

        public void LoadPlaylist(string playlist)
        {
            var data = File.ReadAllLines(playlist);
            InternalParseData(data);
        }
    }
}
