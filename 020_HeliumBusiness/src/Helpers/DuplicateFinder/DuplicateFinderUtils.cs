using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Helium.App.Models.Types.DuplicateFinder;

namespace Helium.Business.Helpers.DuplicateFinder
{
    /// <summary>
    /// The steps the duplicate finder shares between tracks, albums and artists: the texts compared,
    /// the comparison, the match rating and the closing of a group of alike items.
    /// </summary>
    public static class DuplicateFinderUtils
    {
        /// <summary>
        /// When set, texts must be equal (case ignored) instead of sounding alike.
        /// </summary>
        public static bool ExactStringComparission { get; set; }

        /// <summary>
        /// The library marked as source, else the first one.
        /// </summary>
        public static int GetSourceLibraryId(List<LibraryConnection> libraries)
        {
            var source = libraries.FirstOrDefault(l => l.IsSource) ?? libraries.FirstOrDefault();
            return source?.LibraryId ?? 0;
        }

        /// <summary>
        /// One library: Single; several with a source: MultipleSingleSource; several without: MultipleNoSource.
        /// </summary>
        public static ProcessMode GetProcessMode(List<LibraryConnection> libraries)
        {
            if (libraries.Count <= 1) return ProcessMode.Single;
            return libraries.Any(l => l.IsSource) ? ProcessMode.MultipleSingleSource : ProcessMode.MultipleNoSource;
        }

        /// <summary>
        /// Title with its subtitle and remix, e.g. "Song (Live) [Club Mix]".
        /// </summary>
        public static string GetTitleString(string title, string subtitle, string remix)
        {
            var sb = new StringBuilder(title ?? string.Empty);
            if (!string.IsNullOrWhiteSpace(subtitle)) sb.Append(" (").Append(subtitle.Trim()).Append(')');
            if (!string.IsNullOrWhiteSpace(remix)) sb.Append(" [").Append(remix.Trim()).Append(']');
            return sb.ToString();
        }

        public static string GetArtitsTitleString(string artist, string title, string subtitle, string remix)
        {
            return $"{artist} - {GetTitleString(title, subtitle, remix)}";
        }

        public static bool IsEqualString(string first, string second, List<string> blackList)
        {
            if (ExactStringComparission)
                return string.Equals((first ?? string.Empty).Trim(), (second ?? string.Empty).Trim(), StringComparison.InvariantCultureIgnoreCase);

            return Soundex.CompareStrings(first, second, blackList);
        }

        /// <summary>
        /// 100 for equal texts (case ignored), down to 50 for texts that share no letter in place.
        /// </summary>
        public static int GetMatchRating(string first, string second)
        {
            var a = (first ?? string.Empty).ToUpperInvariant();
            var b = (second ?? string.Empty).ToUpperInvariant();
            var maxLength = Math.Max(a.Length, b.Length);
            if (maxLength == 0) return 100;
            var similarity = 100 * (maxLength - GetDistance(a, b)) / maxLength;
            return 50 + similarity / 2;
        }

        private static int GetDistance(string a, string b)
        {
            var previous = new int[b.Length + 1];
            var current = new int[b.Length + 1];
            for (var j = 0; j <= b.Length; j++) previous[j] = j;
            for (var i = 1; i <= a.Length; i++)
            {
                current[0] = i;
                for (var j = 1; j <= b.Length; j++)
                {
                    var cost = a[i - 1] == b[j - 1] ? 0 : 1;
                    current[j] = Math.Min(Math.Min(current[j - 1] + 1, previous[j] + 1), previous[j - 1] + cost);
                }
                (previous, current) = (current, previous);
            }
            return previous[b.Length];
        }

        /// <summary>
        /// Closes a run of alike tracks: they are split where the song lengths (in order) differ by
        /// more than thresholdValue seconds; each part of two or more tracks with one in
        /// folderToSearch (when given) becomes a group, rated against its first track.
        /// </summary>
        public static void ProcessGroup(List<MatchGroup> matchGroups, MatchGroup group, int thresholdValue, string folderToSearch,
            ProcessMode mode, int sourceLibraryId, List<string> blackList)
        {
            var items = group.Items.OfType<MatchItem>().OrderBy(i => i.SongLength).ToList();
            foreach (var part in SplitByLength(items, i => i.SongLength, _ => thresholdValue))
            {
                if (part.Count < 2) continue;
                if (!string.IsNullOrEmpty(folderToSearch) && !part.Any(i => IsInFolder(i.Path, folderToSearch))) continue;

                var first = part[0];
                foreach (var item in part)
                    item.MatchRating = GetMatchRating(first.Title, item.Title);

                matchGroups.Add(new MatchGroup { Name = first.Title, Items = part.Cast<AbstractMatchItem>().ToList() });
            }
        }

        /// <summary>
        /// As ProcessGroup for albums: the allowed length difference is thresholdValue seconds per
        /// track of the longer album.
        /// </summary>
        public static void ProcessAlbumGroup(string name, List<MatchGroup> matchGroups, MatchGroup group, int thresholdValue, string folder,
            ProcessMode mode, int sourceLibraryId)
        {
            var items = group.Items.OfType<AlbumMatchItem>().OrderBy(i => i.AlbumLength).ToList();
            foreach (var part in SplitByLength(items, i => i.AlbumLength, i => thresholdValue * Math.Max(1, i.AlbumItems)))
            {
                if (part.Count < 2) continue;
                if (!string.IsNullOrEmpty(folder) && !part.Any(i => IsInFolder(i.AlbumPath, folder))) continue;

                var first = part[0];
                foreach (var item in part)
                {
                    item.MatchRating = GetMatchRating(first.SourceTitle, item.SourceTitle);
                    // A different number of tracks halves the certainty above 50.
                    if (item.AlbumItems != first.AlbumItems) item.MatchRating = 50 + (item.MatchRating - 50) / 2;
                }

                matchGroups.Add(new MatchGroup { Name = name, Items = part.Cast<AbstractMatchItem>().ToList() });
            }
        }

        /// <summary>
        /// Several libraries: with a source only groups holding an item of the source and one of
        /// another library stay; without a source only groups spanning two libraries or more.
        /// </summary>
        public static List<MatchGroup> PreProcesMultipleLibraries(List<MatchGroup> matchGroups, int sourceLibraryId, ProcessMode mode)
        {
            switch (mode)
            {
                case ProcessMode.MultipleSingleSource:
                    return matchGroups.Where(g => g.Items.Any(i => GetLibraryId(i) == sourceLibraryId)
                                                  && g.Items.Any(i => GetLibraryId(i) != sourceLibraryId)).ToList();
                case ProcessMode.MultipleNoSource:
                    return matchGroups.Where(g => g.Items.Select(GetLibraryId).Distinct().Count() > 1).ToList();
                default:
                    return matchGroups;
            }
        }

        private static int GetLibraryId(AbstractMatchItem item)
        {
            return item is MatchItem track ? track.LibraryId : item is AlbumMatchItem album ? album.LibraryId : 0;
        }

        private static bool IsInFolder(string path, string folder)
        {
            return !string.IsNullOrEmpty(path) && path.StartsWith(folder, StringComparison.InvariantCultureIgnoreCase);
        }

        private static IEnumerable<List<T>> SplitByLength<T>(List<T> sortedItems, Func<T, int> length, Func<T, int> tolerance)
        {
            var part = new List<T>();
            foreach (var item in sortedItems)
            {
                if (part.Count > 0)
                {
                    var last = part[part.Count - 1];
                    if (length(item) - length(last) > Math.Max(tolerance(item), tolerance(last)))
                    {
                        yield return part;
                        part = new List<T>();
                    }
                }
                part.Add(item);
            }
            if (part.Count > 0) yield return part;
        }
    }
}
