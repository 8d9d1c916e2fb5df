/*
 * Static helpers for naming and grouping files on disk. They convert paths to Windows short names,
 * pick a free numbered file name, add or remove trailing separators, and replace characters a file
 * name cannot hold. A second group recognizes folder names that mark one disc of a multi-disc set,
 * such as "cd 1", "disc2" or "(cd 1)". GetShortenedCdPath cuts that marker away with
 * StripSuffixOrParentSegment. IsSameAlbumByPath builds on IsCDPath, which builds on CheckCdPath,
 * to decide whether two folders are sibling discs. No method keeps any state between calls.
 */
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;

namespace Helium.Core.Utils
{
    public class FileSystemHelper
    {
        /// <summary>
        /// Win32 call that writes the 8.3 form of a path into the buffer and returns the number of
        /// characters written, or 0 when it fails.
        /// </summary>
        [DllImport("Kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern uint GetShortPathName(string lpszLongPath, char[] lpszShortPath, int cchBuffer);

        public static string ShortFileName(string long_name)
        {
            // Short (8.3) names exist only on Windows; elsewhere a path is its own short name.
            if (!System.OperatingSystem.IsWindows())
                return long_name;
            // The buffer still holds NUL characters after the written text, so the string is cut
            // to len. When the call fails, len is 0 and the result is an empty string.
            char[] buffer = new char[1024];
            uint len = GetShortPathName(long_name, buffer, buffer.Length);
            string short_name = new string(buffer);
            return short_name.Substring(0, (int)len);
        }

        // gets first not existing filename in form "[directory]\[name]([number])[ext]" where number = 1..infinity
        public static string GenerateUniqueFilenameWithNumber(string source)
        {
            // For "C:\a\song.mp3" the parts are "C:\a", ".mp3" and "song", so the candidates are
            // "C:\a\song(1).mp3", then "song(2).mp3", and so on. A root path gives a null
            // directory, which IncludeTrailingBackslash turns into no prefix.
            string dest_path = Path.GetDirectoryName(source);
            string ext = Path.GetExtension(source);
            string only_name = Path.GetFileNameWithoutExtension(source);
            int index = 1;
            bool loop = true;
            // Tries ascending numbers until File.Exists reports a free name. The unnumbered name
            // is never returned, even when it is free, and the check does not reserve the name it
            // returns.
            while (loop)
            {
                string test_filename = $"{IncludeTrailingBackslash(dest_path)}{only_name}({index}){ext}";
                if (!File.Exists(test_filename))
                    return test_filename;

                index++;
            }

            return string.Empty;
        }

        /// <summary>
        /// A null path gives an empty string. The separator is the platform's, unlike the fixed
        /// backslash that the disc helpers below split on.
        /// </summary>
        public static string IncludeTrailingBackslash(string path) => path is null ? string.Empty : path.EndsWith(Path.DirectorySeparatorChar) ? path : path + Path.DirectorySeparatorChar;

        /// <summary>
        /// Removes every trailing separator, not just one, so "C:\a\\" becomes "C:\a". A null path
        /// throws.
        /// </summary>
        public static string ExcludeTrailingBackslash(string path) => path.TrimEnd(Path.DirectorySeparatorChar);

        /// <summary>
        /// Looks for a disc marker at the end of a name by testing only how the last 3 to 7
        /// characters begin. In "Album cd 1" the last 4 characters are "cd 1", which starts with
        /// "cd ". In "Album (cd 12)" the last 7 are "(cd 12)", which starts with "(cd ".
        /// </summary>
        private static bool CheckCdPath(string path)
        {
            var comp = System.StringComparison.OrdinalIgnoreCase;
            // Names shorter than 3 characters skip this block and also fail the next one, which
            // needs more than 7, so they return false.
            if (path.Length >= 3)
            {
                if (path.Length >= 4 && path.Substring(path.Length - 4).StartsWith("cd ", comp))
                    return true;
                if (path.Substring(path.Length - 3).StartsWith("cd", comp))
                    return true;
                if (path.Length >= 5 && path.Substring(path.Length - 5).StartsWith("cd ", comp))
                    return true;
            }

            // The 6- and 5-character tails below are taken without their own length check, which
            // is safe only because this block requires more than 7 characters.
            if (path.Length > 7)
            {
                var test = path.Substring(path.Length - 7);
                if (test.StartsWith("(cd ", comp))
                    return true;
                if (path.Substring(path.Length - 6).StartsWith("disc ", comp))
                    return true;
                if (path.Substring(path.Length - 6).StartsWith("disk ", comp))
                    return true;
                if (path.Substring(path.Length - 5).StartsWith("disc", comp))
                    return true;
                if (path.Substring(path.Length - 5).StartsWith("disk", comp))
                    return true;
                if (test.StartsWith("disc ", comp))
                    return true;
                if (test.StartsWith("disk ", comp))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Decides whether the last folder of a path names a disc. It tries three tests in turn: a
        /// marker at the end of the whole path, then a marker just before a trailing bracketed tag
        /// in the last segment, then a last segment that is a keyword plus an integer.
        /// </summary>
        public static bool IsCDPath(string path)
        {
            if (string.IsNullOrEmpty(path))
                return false;

            // Trailing backslashes are removed, so "X\cd 1\" is judged as "X\cd 1". A string of
            // only backslashes returns false.
            var workPath = path.TrimEnd('\\');
            if (workPath.Length == 0)
                return false;

            if (CheckCdPath(workPath))
                return true;

            // For "Music\Album cd 2 [FLAC]" the last segment is 17 characters and the brackets are
            // 5 apart. So f_len = 17 - 5 - 1 = 11, and the prefix "Album cd 2 " trims to "Album cd
            // 2", which CheckCdPath accepts. This test needs a backslash in the path.
            var br_open = workPath.LastIndexOf('[');
            var br_close = workPath.LastIndexOf(']');
            if (br_open > -1 && br_close > -1)
            {
                var p = workPath.LastIndexOf('\\');
                if (p != -1)
                {
                    var pName = workPath.Substring(p + 1);
                    var len = br_close - br_open;
                    var f_len = pName.Length - len - 1;
                    if (f_len > 0 && f_len < pName.Length && CheckCdPath(pName.Substring(0, f_len).Trim()))
                        return true;
                }
            }

            // The last segment, or the whole string when it has no backslash, must be a keyword
            // plus an integer. "Disc 3" and "cd02" pass, but "cd bonus" does not. Only the first
            // keyword found is tried, in the order disc, disk, cd.
            var sep = workPath.LastIndexOf('\\');
            var name = sep >= 0 ? workPath.Substring(sep + 1) : workPath;
            if (name.Length == 0)
                return false;

            var lower = name.ToLowerInvariant();
            if (lower.Contains("disc"))
            {
                if (int.TryParse(lower.Replace("disc", string.Empty).Trim(), out var _))
                    return true;
            }
            else if (lower.Contains("disk"))
            {
                if (int.TryParse(lower.Replace("disk", string.Empty).Trim(), out var _))
                    return true;
            }
            else if (lower.Contains("cd"))
            {
                if (int.TryParse(lower.Replace("cd", string.Empty).Trim(), out var _))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Removes the last suffixLength characters when they begin a segment, that is, when a
        /// backslash or the string start comes before them. Otherwise the whole last segment is
        /// dropped. With 4, "A\cd 1" becomes "A\", while "A\Best cd 1" becomes "A". A path with no
        /// backslash comes back unchanged.
        /// </summary>
        private static string StripSuffixOrParentSegment(string path, int suffixLength)
        {
            var endText = path.Length - suffixLength;
            var charBeforeSuffix = endText > 0 ? path[endText - 1] : '\0';
            if (charBeforeSuffix == '\\' || charBeforeSuffix == '\0')
                return path.Substring(0, endText);

            var sep = path.LastIndexOf('\\');
            if (sep < 0)
                return path;

            return path.Substring(0, sep);
        }

        /// <summary>
        /// Maps a disc folder path to its album path, trying the same tail patterns as CheckCdPath.
        /// A path with no marker just loses its last segment, split on the platform separator
        /// rather than on a backslash.
        /// </summary>
        public static string GetShortenedCdPath(string path)
        {
            var comp = System.StringComparison.OrdinalIgnoreCase;
            // Trimmed 7-character tail, or null when the path has 7 characters or fewer; null also
            // skips the disc/disk block below. "Album (cd 1)" has the tail "(cd 1)", so the method
            // returns "Album" with the space before the parenthesis trimmed.
            var suffix7 = path.Length > 7 ? path.Substring(path.Length - 7).Trim() : null;
            if (suffix7 is not null && suffix7.StartsWith("(cd ", comp))
                return path.Substring(0, path.Length - 7).Trim();

            // Requires more than 5 characters because the 5-character tail below is read without
            // its own check.
            if (path.Length > 5)
            {
                if (path.Substring(path.Length - 4).StartsWith("cd ", comp))
                    return StripSuffixOrParentSegment(path, 4);
                if (path.Substring(path.Length - 3).StartsWith("cd", comp))
                    return StripSuffixOrParentSegment(path, 3);
                if (path.Substring(path.Length - 5).StartsWith("cd ", comp))
                    return StripSuffixOrParentSegment(path, 5);
            }

            if (suffix7 is not null)
            {
                if (path.Substring(path.Length - 6).StartsWith("disc ", comp))
                    return StripSuffixOrParentSegment(path, 6);
                if (path.Substring(path.Length - 6).StartsWith("disk ", comp))
                    return StripSuffixOrParentSegment(path, 6);
                if (path.Substring(path.Length - 5).StartsWith("disc", comp))
                    return StripSuffixOrParentSegment(path, 5);
                if (path.Substring(path.Length - 5).StartsWith("disk", comp))
                    return StripSuffixOrParentSegment(path, 5);
                if (suffix7.StartsWith("disc ", comp))
                    return StripSuffixOrParentSegment(path, 7);
                if (suffix7.StartsWith("disk ", comp))
                    return StripSuffixOrParentSegment(path, 7);
            }

            var sep = path.LastIndexOf(System.IO.Path.DirectorySeparatorChar);
            if (sep != -1)
                return path.Substring(0, sep);

            return path;
        }

        public static bool StartsWithCdPart(string path)
        {
            var comp = System.StringComparison.OrdinalIgnoreCase;
            return path.StartsWith("cd", comp) ||
                   path.StartsWith("disc", comp) ||
                   path.StartsWith("disk", comp);
        }

        /// <summary>
        /// Two paths count as the same album only when they have the same number of backslash
        /// segments, all segments but the last match ignoring case, both last segments are disc
        /// folders, and the two names share a prefix ending in a keyword. "M\Album\cd 1" and
        /// "M\Album\cd 2" share "cd ", which trims to "cd", so they match.
        /// </summary>
        public static bool IsSameAlbumByPath(string path1, string path2)
        {
            // same album but different cd/disc parts can be pointing to:
            // album path and cd/disc part:
            // cd 1, cd1, cd 1, disc 1, disc1, disc 1
            // (cd 1), (cd1), (cd 1)
            // [cd 1], [cd1], [cd 1]
            var _path1 = ExcludeTrailingBackslash(path1);
            var _path2 = ExcludeTrailingBackslash(path2);
            var p1Parts = _path1.Split('\\');
            var p2Parts = _path2.Split('\\');

            // Paths of different depth never match, so "M\Album\cd 1" is not paired with
            // "M\Album".
            if (p1Parts.Length != p2Parts.Length)
                return false;

            for (int i = 0; i < p1Parts.Length - 1; i++)
            {
                if (!p1Parts[i].Equals(p2Parts[i], System.StringComparison.OrdinalIgnoreCase))
                    return false;
            }

            var pLast1 = p1Parts[p1Parts.Length - 1];
            var pLast2 = p2Parts[p2Parts.Length - 1];
            try
            {
                var isCDPathA = IsCDPath(pLast1);
                var isCDPathB = IsCDPath(pLast2);
                return isCDPathA && isCDPathB && HasSameAlbumPart(pLast1, pLast2);
            }
            catch (System.InvalidOperationException)
            {
                return false;
            }
        }

        /// <summary>
        /// Equal names match at once. Otherwise the case-insensitive common prefix is trimmed of
        /// trailing digits, spaces, '(' and '['. "Album (Disc 1)" and "Album (Disc 2)" share "Album
        /// (Disc ", which trims to "Album (Disc" and ends in "disc".
        /// </summary>
        private static bool HasSameAlbumPart(string name1, string name2)
        {
            var comp = System.StringComparison.OrdinalIgnoreCase;
            if (name1.Equals(name2, comp))
                return true;
            var len = 0;
            while (len < name1.Length && len < name2.Length && char.ToLowerInvariant(name1[len]) == char.ToLowerInvariant(name2[len]))
                len++;
            var common = name1.Substring(0, len).TrimEnd("0123456789 ([".ToCharArray());
            return common.EndsWith("cd", comp) || common.EndsWith("disc", comp) || common.EndsWith("disk", comp);
        }

        /// <summary>
        /// Returns everything before the last backslash segment, with a trailing backslash:
        /// "M\Album\cd 1" gives "M\Album\". A path with no backslash comes back unchanged.
        /// </summary>
        public static string GetCommonPath(string path1)
        {
            var folders = path1.Split('\\');
            if (folders.Length <= 1)
                return path1;

            return string.Join('\\', folders, 0, folders.Length - 1) + "\\";
        }

        public static string ReplaceIllegalChars(string filename)
        {
            // The character class holds the platform's invalid file-name characters, escaped with
            // Regex.Escape, and each match becomes an underscore. On Windows "a:b?.txt" becomes
            // "a_b_.txt".
            Regex containsABadCharacter = new Regex("[" + Regex.Escape(new string(Path.GetInvalidFileNameChars())) + "]", RegexOptions.Compiled | RegexOptions.Singleline | RegexOptions.CultureInvariant);

            return containsABadCharacter.Replace(filename, "_");
        }

        /// <summary>
        /// Puts an index into a bucket of 2000 values by integer division. 4500 gives "4000-6000"
        /// and 1999 gives "0-2000". A boundary value such as 2000 starts the next bucket,
        /// "2000-4000".
        /// </summary>
        public static string IndexFolderName(int index)
        {
            var cnt = index / 2000;
            var baseVal = cnt * 2000;
            return string.Format("{0}-{1}", baseVal, baseVal + 2000);
        }
    }
}
