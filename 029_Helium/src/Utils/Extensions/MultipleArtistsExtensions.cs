/*
 * Rebuilds a MultipleArtists list from a main artist, its sort order and a bar-separated string of
 * saved entries. After clearing, the number of pieces and bars picks the shape: the main artist
 * alone, the main artist plus one featured name, or role and name pairs.
 */
using Helium.Abstractions.Models;
using Helium.Core.Utils;
using System.Collections.Generic;
using System.Linq;

namespace Helium.Utils.Extensions
{
    public static class MultipleArtistsExtensions
    {
        public static void Populate(this MultipleArtists multipleArtists, string artist, string artistSortOrder, string data)
        {
            // Clearing first makes each call replace earlier entries instead of appending to them.
            multipleArtists.Clear();
            if (string.IsNullOrEmpty(data))
            {
                multipleArtists.AddItem(string.Empty, artist, artistSortOrder);
                return;
            }

            List<string> pairs = data.Split('|').ToList();

            // A trailing bar leaves an empty last piece, so "A|" becomes ["A"] and takes the
            // one-piece branch.
            if (pairs[pairs.Count - 1] == string.Empty)
                pairs.RemoveAt(pairs.Count - 1);

            // 1 artist assumed, pairs.Count = 1
            if (pairs.Count == 1)
            {
                multipleArtists.AddItem(string.Empty, artist, artistSortOrder);
                multipleArtists.AddItem("feat.", pairs[0], "");
            }

            // 1 artist assumed, pairs.Count = 2
            else if (pairs.Count == 2 && GeneralHelper.OccurancesOfChar(data, '|') != 1)
            {
                // A single saved pair such as "|A|" keeps only the passed main artist; two
                // entries joined by one bar go on to the branch below.
                multipleArtists.AddItem(string.Empty, artist, artistSortOrder);
            }

            // 2 artists assumed, pattern = Artist|Artist
            else if (GeneralHelper.OccurancesOfChar(data, '|') == 1)
            {
                // For "A|B" the main artist comes first without a sort order, then role "A" with
                // name "B".
                multipleArtists.AddItem(string.Empty, artist, "");
                multipleArtists.AddItem(pairs[0], pairs[1], "");
            }

            // Unknown case, 3+ artists assumed
            else
            {
                // Pieces are read two at a time as role then name, and an odd last piece becomes a
                // name with role "feat.", so "x|B|y|C|D" gives (x,B), (y,C), (feat.,D).
                for (int i = 0; i < pairs.Count; i += 2)
                {
                    string name = string.Empty;
                    string role = pairs[i];
                    if (i + 1 < pairs.Count)
                        name = pairs[i + 1];
                    else
                    {
                        role = "feat.";
                        name = pairs[i];
                    }

                    multipleArtists.AddItem(role, name, "");
                }
            }
        }
    }
}
