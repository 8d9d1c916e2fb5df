/*
 * Holds the configured exclude and command lists used to parse artist credits, and answers lookups
 * against them. Command matching and translation compare whole words and ignore case. Prefix
 * exclusion also ignores case, while exact exclusion is case-sensitive.
 */
using Helium.App.Models;
using System;
using System.Collections.Generic;

namespace Helium.Models.Helpers
{
    /// <summary>
    /// Pairs a word that separates artists (Original) with the text stored as its connector
    /// (Replacement).
    /// </summary>
    public class ExtractArtistCommand
    {
        public string Original { get; set; }
        public string Replacement { get; set; }
    }

    public class ExtractArtistListHandler
    {
        public List<string> ExcludeList;
        public List<ExtractArtistCommand> CommandList;

        public ExtractArtistListHandler()
        {
            ExcludeList = HeliumGlobal.Instance.LoadExtractArtistsExcludeList();
            CommandList = HeliumGlobal.Instance.LoadExtractArtistsCommandList();
        }

        public bool IsCommand(string data)
        {
            foreach (var item in CommandList)
                if (item.Original.Equals(data, StringComparison.InvariantCultureIgnoreCase)) return true;
            return false;
        }

        public string GetTranslatedCommand(string data)
        {
            // The first matching entry in list order wins; when nothing matches, the result is an
            // empty string.
            foreach (var item in CommandList)
                if (item.Original.Equals(data, StringComparison.InvariantCultureIgnoreCase))
                    return item.Replacement;
            return string.Empty;
        }

        public bool IsPartiallyExcluded(string data, out string match)
        {
            match = string.Empty;
            // Entries are tried in list order and the first one the text starts with is returned,
            // so a shorter entry listed before a longer one with the same start wins.
            foreach (var item in ExcludeList)
            {
                var idx = data.IndexOf(item, StringComparison.InvariantCultureIgnoreCase);
                if (idx == 0)
                {
                    match = item;
                    return true;
                }
            }

            return false;
        }

        public bool IsExcluded(string data)
        {
            // Uses default string equality, so unlike the prefix check this comparison is ordinal
            // and case-sensitive.
            return (ExcludeList.IndexOf(data) != -1);
        }
    }
}
