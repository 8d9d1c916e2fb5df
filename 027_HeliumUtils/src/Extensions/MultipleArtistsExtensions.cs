/*
 * Rebuilds a MultipleArtists list from a main artist and a pipe-separated data string. The number
 * of pipes and entries decides whether the data is ignored, read as one featured name, or read as
 * role and name pairs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Helium.Abstractions.Models;

namespace Helium.Utils.Extensions
{
    public static class MultipleArtistsExtensions
    {
        public static void Populate(this MultipleArtists multipleArtists, string artist, string artistSortOrder, string data)
        {
            // Existing entries are dropped, so each call replaces the list.
            multipleArtists.Clear();

            if (string.IsNullOrEmpty(data))
            {
                multipleArtists.AddItem(string.Empty, artist, artistSortOrder);
                return;
            }

            List<string> datacols = data.Split('|').ToList();
            // A trailing pipe leaves an empty last entry; "a|b|" splits to a, b and empty, and
            // becomes two entries.
            if (datacols[datacols.Count - 1] == string.Empty)
            {
                datacols.RemoveAt(datacols.Count - 1);
            }

            if (datacols.Count == 1)
            {
                // Reached for a lone value such as "x" or "x|".
                multipleArtists.AddItem(string.Empty, artist, artistSortOrder);
                multipleArtists.AddItem("feat.", datacols[0], "");
                return;
            }
            else if (datacols.Count == 2 && GeneralHelper.OccurancesOfChar(data, '|') != 1)
            {
                // Two entries with two pipes ("a|b|") are ignored.
                multipleArtists.AddItem(string.Empty, artist, artistSortOrder);
                return;
            }
            else if (GeneralHelper.OccurancesOfChar(data, '|') == 1)
            {
                // Exactly one pipe, as in "a|b": role a, name b.
                multipleArtists.AddItem(string.Empty, artist, "");
                multipleArtists.AddItem(datacols[0], datacols[1], "");
                return;
            }

            // Entries are read as role and name pairs; AddItem gets the role first, then the name.
            for (int i = 0; i < datacols.Count; i += 2)
            {
                string name = string.Empty;
                string role = datacols[i];

                if (i + 1 < datacols.Count)
                {
                    name = datacols[i + 1];
                }
                else
                {
                    // An odd last entry, as x in "r|n|x", becomes a feat. name.
                    role = "feat.";
                    name = datacols[i];
                }

                // This loop never adds the main artist or its sort order.
                multipleArtists.AddItem(role, name, "");
            }
        }
    }
}
