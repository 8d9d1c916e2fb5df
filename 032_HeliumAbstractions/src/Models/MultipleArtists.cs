/*
 * Keeps an ordered list of artist entries for one track, where the first entry is the main artist
 * and each later entry carries the joining word (its Command) placed before its name. Populate
 * rebuilds the list from a bar-separated string of the form GetContentStringForSave writes.
 * ContentString, GetSortOrderString and NullSeparatedStringForSave then turn the list into display
 * or storage text. UpdateArtist, RenameArtist and the AddItem overloads edit entries in place.
 * Items hands out the live list itself, whereas Clone builds an independent copy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Helium.Utils;

namespace Helium.Abstractions.Models
{
    public class MultipleArtists
    {
        /// <summary>
        /// Index 0 is treated as the main artist by every rendering method. Populate and
        /// UpdateArtist give that entry an empty Command.
        /// </summary>
        private readonly List<MultipleArtistItem> _items = new List<MultipleArtistItem>();

        /// <summary>
        /// Only the first entry is touched. A new entry gets the name as its sort order, but an
        /// existing entry keeps its old sort order.
        /// </summary>
        public void UpdateArtist(string artist)
        {
            if (_items.Count == 0)
            {
                _items.Add(new MultipleArtistItem
                {
                    Artist = artist, ArtistSortOrder = artist
                });
            }
            else _items[0].Artist = artist;
        } // end method UpdateArtist

        public void Clear()
        {
            _items.Clear();
        } // end method Clear

        /// <summary>
        /// A new list with copies of the items, so the copy can change without touching this one.
        /// </summary>
        public MultipleArtists Clone()
        {
            var clone = new MultipleArtists();
            foreach (var item in _items)
                clone._items.Add(new MultipleArtistItem
                {
                    Command = item.Command, Artist = item.Artist, ArtistSortOrder = item.ArtistSortOrder,
                    DiscogsArtistId = item.DiscogsArtistId
                });
            return clone;
        } // end method Clone

        /// <summary>
        /// A null command or artist adds nothing. Names are trimmed, and a blank sort order falls
        /// back to the trimmed artist, so AddItem("&amp;", " B ") stores "B" with sort order "B".
        /// </summary>
        public void AddItem(string command, string artist, string artistSortOrder = "")
        {
            if (_items == null) return;
            if (command == null || artist == null) return;
            var multipleArtistItem = new MultipleArtistItem
            {
                Artist = artist.Trim(), ArtistSortOrder = artistSortOrder.Trim(), Command = command
            };

            if (string.IsNullOrEmpty(artistSortOrder.Trim())) multipleArtistItem.ArtistSortOrder = artist.Trim();

            _items.Add(multipleArtistItem);
        } // end method AddItem

        /// <summary>
        /// The form with a fourth value, the Discogs artist id, kept on the added item.
        /// </summary>
        public void AddItem(string command, string artist, string artistSortOrder, string extra)
        {
            // The count is taken first so the id goes on the new item only when the call below
            // really added one. For example, a null artist leaves Count unchanged and extra is
            // dropped.
            int count = _items.Count;
            AddItem(command, artist, artistSortOrder);
            if (_items.Count > count) _items[count].DiscogsArtistId = extra;
        } // end method AddItem

        /// <summary>
        /// The items in order, the main artist first.
        /// </summary>
        public List<MultipleArtistItem> Items
        {
            get { return _items; }
        } // end property Items

        public void RenameArtist(string oldName, string newName)
        {
            foreach (var item in _items)
            {
                // The match is exact and case-sensitive, and every matching entry is renamed, not
                // only the first.
                if (item.Artist.Equals(oldName)) item.Artist = newName;
            } // end foreach
        } // end method RenameArtist

        public string ContentString(bool useParanthesis)
        {
            if (useParanthesis) return ContentStringParenthesis;

            // Example: items A, (",", B) and ("&", C) give "A, B & C". A comma is attached
            // straight after the previous name, while any other command gets a space on both
            // sides.
            var s = string.Empty;
            if (_items.Count == 0) return string.Empty;
            if (_items.Count == 1) return _items[0].Artist;
            var index = 0;
            foreach (var item in _items)
            {
                if (index == 0) s = item.Artist;
                else
                {
                    if (item.Command == ",")
                        s = s + item.Command + " " + item.Artist;
                    else
                        s = s + " " + item.Command + " " + item.Artist;
                } // end else

                index++;
            } // end foreach

            return s;
        } // end method ContentString

        /// <summary>
        /// Example: items A, ("feat.", B) and ("&amp;", C) give "A (feat. B &amp; C)". The second
        /// entry opens the bracket, and it is closed once after the loop.
        /// </summary>
        private string ContentStringParenthesis
        {
            get
            {
                var s = string.Empty;
                if (_items.Count == 0) return string.Empty;
                if (_items.Count == 1) return _items[0].Artist;
                var index = 0;
                foreach (var item in _items)
                {
                    if (index == 0) s = item.Artist;
                    else if (index == 1)
                    {
                        s = s + " (" + item.Command + " " + item.Artist;
                    }
                    else
                    {
                        if (item.Command == ",")
                            s = s + item.Command + " " + item.Artist;
                        else
                            s = s + " " + item.Command + " " + item.Artist;
                    } // end else

                    index++;
                } // end foreach

                s += ")";
                return s;
            }
        } // end property ContentStringParenthesis

        public int Count { get { return _items.Count; } }
        /// <summary>
        /// Each entry writes command|artist|, so a main artist A with an empty command plus
        /// ("feat.", B) gives "|A|feat.|B|". The trailing bar is the one Populate strips.
        /// </summary>
        public string GetContentStringForSave
        {
            get
            {
                var s = string.Empty;
                foreach (var item in _items)
                {
                    s = s + item.Command + "|" + item.Artist + "|";
                }

                return s;
            }
        } // end property GetContentStringForSave

        public bool HasMultipleArtists
        {
            get { return _items.Count > 1; }
        } // end property HasMultipleArtists

        public MultipleArtistItem GetItem(int index)
        {
            return _items[index];
        } // end method GetItem

        /// <summary>
        /// Example: A and B give "A" + '\0' + "B". Commands and sort orders are left out, and the
        /// final separator is trimmed.
        /// </summary>
        public string NullSeparatedStringForSave
        {
            get
            {
                var s = string.Empty;
                foreach (var item in _items)
                {
                    s = s + item.Artist + "\0";
                }

                return s.TrimEnd(new[] { '\0' });
            }
        } // end property NullSeparatedStringForSave

        /// <summary>
        /// Follows the same joining rules as ContentString, but mainArtist replaces the first
        /// entry's name. Later entries use their Artist, not their ArtistSortOrder.
        /// </summary>
        public string GetSortOrderString(string mainArtist)
        {
            var s = string.Empty;
            if (_items.Count == 0) return string.Empty;
            if (_items.Count == 1) return mainArtist;
            var index = 0;
            foreach (var item in _items)
            {
                if (index == 0) s = mainArtist;
                else
                {
                    if (item.Command == ",")
                        s = s + item.Command + " " + item.Artist;
                    else
                        s = s + " " + item.Command + " " + item.Artist;
                } // end else

                index++;
            } // end foreach

            return s;
        } // end method GetSortOrderString

        /// <summary>
        /// Clearing first makes this a full replacement of the list. An empty or null data leaves
        /// just the passed main artist.
        /// </summary>
        public void Populate(string artist, string artistSortOrder, string data)
        {
            _items.Clear();
            if (string.IsNullOrEmpty(data))
            {
                AddItem(string.Empty, artist, artistSortOrder);
            }
            else
            {
                var list = new List<string>();
                list = data.Split(new[] { '|' }).ToList();
                // A trailing bar leaves an empty last piece. For example, "|A|feat.|B|" splits
                // into "", "A", "feat.", "B", "" and becomes four pieces here.
                if (list[list.Count - 1] == string.Empty) list.RemoveAt(list.Count - 1);
                // Data with no bar, such as "B", yields the passed main artist followed by B
                // joined with "feat.".
                if (list.Count == 1)
                {
                    AddItem(string.Empty, artist, artistSortOrder);
                    AddItem("feat.", list[0], "");
                }
                else if (list.Count == 2 && GeneralHelper.OccurancesOfChar(data, '|') != 1)
                {
                    // A single pair such as "|A|" keeps only the passed main artist, and the name
                    // in data is dropped. Two entries joined by one bar go on to the else below.
                    AddItem(string.Empty, artist, artistSortOrder);
                }
                else
                {
                    var index = 0;
                    // Exactly one bar, as in "feat.|B", means the passed artist first and then B
                    // with command "feat.". An empty sort order here falls back to the artist
                    // name.
                    if (GeneralHelper.OccurancesOfChar(data, '|') == 1)
                    {
                        AddItem(string.Empty, artist, "");
                        AddItem(list[0], list[1], "");
                    }
                    else
                    {
                        // Pieces are read as command/name pairs, and the passed artist and sort
                        // order are not used. For example, "", "A", "feat.", "B" gives ("", A) and
                        // ("feat.", B).
                        while (index < list.Count)
                        {
                            var s = string.Empty;
                            var command = list[index];

                            if (index + 1 < list.Count) s = list[index + 1];
                            else
                            {
                                // With an odd piece count the last piece has no partner and
                                // becomes a "feat." artist. For example, "", "A", "B" gives ("",
                                // A) and ("feat.", B).
                                command = "feat.";
                                s = list[index];
                            }

                            AddItem(command, s, "");
                            index += 2;
                        } // end while
                    }
                } // end else
            } // end else
        } // end method Populate

    } // end class MultipleArtists
}
