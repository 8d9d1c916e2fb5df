/*
 * Static helpers used across the app. They reduce path sets to roots, format second counts as
 * clock strings, build image-cache and settings file paths, cap database string lengths, convert
 * ratings between 0–10 and 0–255, and compose track and album lines for display. Each settings and
 * log path combines the app data folder with a fixed name on every read, so it follows whatever
 * folder CommonFolderHelpers returns at that moment. The cache picture paths, string limits and
 * album and release-type names read HeliumGlobal.Instance, which must be set before they are
 * called.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Helium.Abstractions.Interfaces;
using Helium.App.Models.Types;
using Helium.Models.Interfaces;
using Helium.SharedResources;
using Newtonsoft.Json;
using ZalreLia.Abstractions.Types;
using Helium.Abstractions.Types;

namespace Helium.Models.Helpers
{
    public static class TalrofenHelpers
    {
        #region 6.38?
        private static string IncludeTrailingBackslash(string path) // string manipulation, no dependencies
        {
            return path.EndsWith(@"\") ? path : path + @"\";
        }

        /// <summary>
        /// Matches when path contains, or is contained in, a listed path with a trailing backslash
        /// added, anywhere in the string. With C:\Music listed, C:\Music\Rock and C:\Music both
        /// match and C:\Music2 does not; C:\Mu also matches, because "C:\MUSIC\" contains it.
        /// </summary>
        private static bool PathExist(string path, List<string> paths)
        {
            path = path.ToUpperInvariant();
            foreach (string xpath in paths)
            {
                string x = IncludeTrailingBackslash(xpath.ToUpperInvariant());
                bool test1 = path.IndexOf(x, StringComparison.InvariantCultureIgnoreCase) != -1;
                bool test2 = x.IndexOf(path, StringComparison.InvariantCultureIgnoreCase) != -1;
                if (test1 || test2)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// After a culture-default sort, each path that matches no root kept so far is added. A
        /// parent sorts before its children and absorbs them, and duplicates collapse: D:\x\y and
        /// D:\x give just D:\x.
        /// </summary>
        public static List<string> FindAllRootPaths(List<string> source)
        {
            List<string> rootPaths = new List<string>();

            //Sorteren
            source = source.OrderBy(x => x).ToList();

            int loop = 0;
            foreach (string path in source)
            {
                string realPath = path;
                if (!PathExist(realPath, rootPaths)) rootPaths.Add(realPath);
                loop++;
            }

            return rootPaths;

        }

        /// <summary>
        /// Formats a count of seconds as hh:mm:ss, prefixed by a day count and dayTerm once the
        /// value exceeds one full day.
        /// </summary>
        public static string FormatTimeEx(string dayTerm, long time) // string manipulation, no dependencies
        {
            long days;
            long hours;
            long minutes;
            long seconds;

            long time2 = time;
            // The test is strictly greater, so exactly 86400 shows as "24:00:00". 90061 with
            // "days" gives "1 days 01:01:01".
            if (time > (1 * (24*3600)))
            {
                //verschillende dagen meegeven...
                days = (long)(time2 / 86400);
                time2 -= (days * 3600 * 24);
                hours = (long) (time2/3600);
                time2 -= (hours*3600);
                minutes = (long)(time2 / 60);
                time2 -= (minutes * 60);
                seconds = (long)(time2);

                //Display
                return string.Format("{0} {4} {1:00}:{2:00}:{3:00}", days, hours, minutes, seconds, dayTerm);
            }

            // Hours are not wrapped below a day here, so they can reach 24.
            hours = (long)(time / 3600);
                time -= hours * 3600;
                minutes = (long)(time / 60);
                time -= minutes * 60;
                seconds = (long)(time);
            return string.Format("{0:00}:{1:00}:{2:00}", hours, minutes, seconds);
        }

        public static string IndexFolderName(int index) // string manipulation, no dependencies
        {
            // Integer division rounds ids down to blocks of 2000: 4321 gives "4000-6000", and 2000
            // itself gives "2000-4000".
            int indexFolder = (index / 2000) * 2000;
            return string.Format("{0}-{1}", indexFolder, indexFolder + 2000);
        }

        public static string CacheAlbumPictureFilename(int albumId)
        {
            string appDataFolder = HeliumGlobal.Instance.ImageCacheFolder;
            string indexFolder = IndexFolderName(albumId);
            // ImageCacheFolder is joined with no separator added, so album 4321 becomes the cache
            // folder text followed by 4000-6000\alb_4321.jpg.
            string finalFilename = string.Format(@"{0}{1}\alb_{2}.jpg", appDataFolder, indexFolder, albumId);
            return (finalFilename);
        }

        public static string CacheArtistPictureFilename(int artistId)
        {
            string appDataFolder = HeliumGlobal.Instance.ImageCacheFolder;
            string indexFolder = IndexFolderName(artistId);
            // Same layout as the album path, with the art_ prefix.
            string finalFilename = string.Format(@"{0}{1}\art_{2}.jpg", appDataFolder, indexFolder, artistId);
            return (finalFilename);
        }

        public static string CacheLabelPictureFilename(int labelId)
        {
            string appDataFolder = HeliumGlobal.Instance.ImageCacheFolder;
            string indexFolder = IndexFolderName(labelId);
            // Same layout as the album path, with the lbl_ prefix.
            string finalFilename = string.Format(@"{0}{1}\lbl_{2}.jpg", appDataFolder, indexFolder, labelId);
            return (finalFilename);
        }

        // ReSharper disable CompareOfFloatsByEqualityOperator

        public static string AppRootFolder
        {
            // Evaluated on every read, and every settings and log path below is built from it.
            get => CommonFolderHelpers.GetAppDataFolder();
        }

        public static string AppScriptsFolder
        {
            get
            {
                return Path.Combine(AppRootFolder, "Scripts");
            }
        }

        public static string EqPresetsFile
        {
            get
            {
                string appRootFolder = AppRootFolder;
                appRootFolder = Path.Combine(appRootFolder, "eq.json");
                return appRootFolder;
            }
        }

        public static string FileNameToTagFile
        {
            get
            {
                string appRootFolder = AppRootFolder;
                appRootFolder = Path.Combine(appRootFolder, "fn2t.json");
                return appRootFolder;
            }
        }

        public static string ExtractArtistsCommandsFile
        {
            get
            {
                string appRootFolder = AppRootFolder;
                appRootFolder = Path.Combine(appRootFolder, "extractartistscommands.json");
                return appRootFolder;
            }
        }

        public static string ExtractArtistsExcludeFile
        {
            get
            {
                string appRootFolder = AppRootFolder;
                appRootFolder = Path.Combine(appRootFolder, "extractartistsexclude.json");
                return appRootFolder;
            }
        }

        public static string QuickTagEditorFile
        {
            get
            {
                string appRootFolder = AppRootFolder;
                appRootFolder = Path.Combine(appRootFolder, "quicktageditor.json");
                return appRootFolder;
            }
        }

        public static string AppSettingsFile
        {
            get
            {
                string appRootFolder = AppRootFolder;
                appRootFolder = Path.Combine(appRootFolder, "helium.json");
                return appRootFolder;
            }
        }

        public static string DatabaseSettingsFile
        {
            get
            {
                string appRootFolder = AppRootFolder;
                appRootFolder = Path.Combine(appRootFolder, "db.json");
                return appRootFolder;
            }
        }

        public static string AddLogFile
        {
            get
            {
                string appRootFolder = AppRootFolder;
                // The logs subfolder is part of the combined name; this getter only builds the
                // path and creates no folder.
                appRootFolder = Path.Combine(appRootFolder, @"logs\errorfiles.txt");
                return appRootFolder;
            }
        }

        public static string MySqlBackupLog
        {
            get
            {
                string appRootFolder = AppRootFolder;
                appRootFolder = Path.Combine(appRootFolder, @"logs\mysqlbackup.txt");
                return appRootFolder;
            }
        }

        public static string MySqlRestoreLog
        {
            get
            {
                string appRootFolder = AppRootFolder;
                appRootFolder = Path.Combine(appRootFolder, @"logs\mysqlrestore.txt");
                return appRootFolder;
            }
        }

        public static string UnableToLoadFile
        {
            get
            {
                string appRootFolder = AppRootFolder;
                appRootFolder = Path.Combine(appRootFolder, @"logs\unabletoload.txt");
                return appRootFolder;
            }
        }

        public static string NewMeRoots
        {
            get
            {
                string appRootFolder = AppRootFolder;
                appRootFolder = Path.Combine(appRootFolder, "newmeroots.json");
                return appRootFolder;
            }
        }

        public static string ContentDataSourceFile
        {
            get
            {
                string appRootFolder = AppRootFolder;
                appRootFolder = Path.Combine(appRootFolder, "contentdata.json");
                return appRootFolder;
            }
        }

        public static string CapitalizationFile
        {
            get
            {
                string appRootFolder = AppRootFolder;
                appRootFolder = Path.Combine(appRootFolder, "capitalization.json");
                return appRootFolder;
            }
        }

        public static string WordReplacerFile
        {
            get
            {
                string appRootFolder = AppRootFolder;
                appRootFolder = Path.Combine(appRootFolder, "wordreplacer.json");
                return appRootFolder;
            }
        }

        public static string TagEditorColumnsFile
        {
            get
            {
                string appRootFolder = AppRootFolder;
                appRootFolder = Path.Combine(appRootFolder, "tageditorcolumns2.json");
                return appRootFolder;
            }
        }

        public static string SplitterColumnsFile
        {
            get
            {
                string appRootFolder = AppRootFolder;
                appRootFolder = Path.Combine(appRootFolder, "splittercolumns.json");
                return appRootFolder;
            }
        }

        public static string SubtracksColumnsFile
        {
            get
            {
                string appRootFolder = AppRootFolder;
                appRootFolder = Path.Combine(appRootFolder, "subtrackscolumns.json");
                return appRootFolder;
            }
        }

        public static string CdRipperColumnsFile
        {
            get
            {
                string appRootFolder = AppRootFolder;
                appRootFolder = Path.Combine(appRootFolder, "cdrippercolumns.json");
                return appRootFolder;
            }
        }

        public static string DownloadColumnsFile
        {
            get
            {
                string appRootFolder = AppRootFolder;
                appRootFolder = Path.Combine(appRootFolder, "downloadcolumns.json");
                return appRootFolder;
            }
        }

        public static string TracksColumnsFile
        {
            get
            {
                string appRootFolder = AppRootFolder;
                appRootFolder = Path.Combine(appRootFolder, "trackscolumns.json");
                return appRootFolder;
            }
        }

        public static string MyComputerColumnsFile
        {
            get
            {
                string appRootFolder = AppRootFolder;
                appRootFolder = Path.Combine(appRootFolder, "mycomputercolumns.json");
                return appRootFolder;
            }
        }

        public static string PlayqueueColumnsFile
        {
            get
            {
                string appRootFolder = AppRootFolder;
                appRootFolder = Path.Combine(appRootFolder, "playqueuecolumns.json");
                return appRootFolder;
            }
        }

        public static string PlayqueueColumnsDockedFile
        {
            get
            {
                string appRootFolder = AppRootFolder;
                appRootFolder = Path.Combine(appRootFolder, "playqueuedockedcolumns.json");
                return appRootFolder;
            }
        }

        public static string AlbumDetailsColumnsFile
        {
            get
            {
                string appRootFolder = AppRootFolder;
                appRootFolder = Path.Combine(appRootFolder, "adcolumns2.json");
                return appRootFolder;
            }
        }

        public static string TagToFilenameFile
        {
            get
            {
                string appRootFolder = AppRootFolder;
                appRootFolder = Path.Combine(appRootFolder, "tagtofilename.json");
                return appRootFolder;
            }
        }

        public static string PlaylistColumnsFile
        {
            get
            {
                string appRootFolder = AppRootFolder;
                appRootFolder = Path.Combine(appRootFolder, "playlistcolumns.json");
                return appRootFolder;
            }
        }

        public static string MusicExplorerColumnsFile
        {
            get
            {
                string appRootFolder = AppRootFolder;
                appRootFolder = Path.Combine(appRootFolder, "musicexplorercolumns.json");
                return appRootFolder;
            }
        }

        public static string EncoderSettingsFile
        {
            get
            {
                string appRootFolder = AppRootFolder;
                appRootFolder = Path.Combine(appRootFolder, "encoders.json");
                return appRootFolder;
            }
        }

        public static string AutoEnqueueSettings
        {
            get
            {
                string appRootFolder = AppRootFolder;
                appRootFolder = Path.Combine(appRootFolder, "autoenqueue.json");
                return appRootFolder;
            }
        }

        public static string GlobalFilterFile
        {
            get
            {
                string appRootFolder = AppRootFolder;
                appRootFolder = Path.Combine(appRootFolder, "globalfilter.json");
                return appRootFolder;
            }
        }

        public static string PicturesRootFolder
        {
            get
            {
                return Path.Combine(AppRootFolder, "pics");
            }
        }

        public static string MusicExplorerSettingsFile
        {
            get
            {
                string appRootFolder = AppRootFolder;
                appRootFolder = Path.Combine(appRootFolder, "musicexplorer.json");
                return appRootFolder;
            }
        }

        public static string NewMusicExplorerSettingsFile
        {
            get
            {
                string appRootFolder = AppRootFolder;
                appRootFolder = Path.Combine(appRootFolder, "newmusicexplorer.json");
                return appRootFolder;
            }
        }

        public static string NewMusicExplorerStateFile
        {
            get
            {
                string appRootFolder = AppRootFolder;
                appRootFolder = Path.Combine(appRootFolder, "newmusicexplorerstate.json");
                return appRootFolder;
            }
        }


        public static bool HasSubFolders(string path)
        {
            try
            {
                // Only an access denial is treated as having no subfolders; other errors, such as
                // a missing path, propagate to the caller.
                return Directory.GetDirectories(path).Any();
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }
        }

        public static object FixedString(object data, int length) // IsDbNull
        {
            // DBNull passes straight through. Any other value must be a string, since it is cast
            // before the checks.
            if (data == DBNull.Value) return data;

            var value = (string)data;
            int maxlength = length;
            if (HeliumGlobal.Instance.DatabaseType == DatabaseTypes.PostgreSql)
            {
                // For PostgreSQL a length of 0 means a cap of 1024.
                if (maxlength == 0) maxlength = 1024;
            }
            // With any other database type, a length of 0 or less means no limit, and the original
            // object is returned whenever nothing is cut.
            if (maxlength <= 0) return data;
            if (string.IsNullOrEmpty(value)) return data;
            if (value.Length > maxlength) return value.Substring(0, maxlength);
            return data;
        }

        public static string FixedString(string data, int length)
        {
            int maxLength = length;
            if (HeliumGlobal.Instance.DatabaseType == DatabaseTypes.PostgreSql)
            {
                // The plain-string overload uses 8192 as the PostgreSQL default for a length of 0;
                // null or empty input is returned as is.
                if (maxLength == 0) maxLength = 8192;
            }

            if (maxLength <= 0) return data;
            if (string.IsNullOrEmpty(data)) return data;
            if (data.Length > maxLength) return data.Substring(0, maxLength);
            return data;
        }

        public static int GetAlbumRating(int rating)
        {
            double rating2 = rating;
            // Converts 0–255 to a five-point scale with 51 per point and keeps the fractional part
            // for rounding.
            rating2 = rating2/51;
            byte rating3 = (byte) Math.Truncate(rating2);
            double rating4 = rating2 - (int) (rating2);

            // A fraction below 0.25 rounds down, 0.25 up to 0.75 gives a half point, and 0.75 or
            // more rounds up; the result is capped at 5.
            if ((rating4 >= 0.25) && (rating4 < 0.75))
                rating2 = rating3 + (0.5);
            else if (rating4 >= 0.75)
                rating2 = rating3 + (1);
            else
            {
                rating2 = rating3;
            }


            if (rating2 > 5)
                rating2 = 5;
            // For input in 0–255, half points times 51, truncated, land exactly on the
            // UpsizeRating table: 140 gives 2.745, then 2.5, then 127.
            rating2 = (int) Math.Truncate(rating2*51);

            return (int) rating2;
        }

        public static bool IsFileLocked(FileInfo file)
        {
            FileStream stream = null;

            try
            {
                // The file is opened for read/write with no sharing. Access denial or any
                // IOException counts as locked, including FileNotFoundException for a missing
                // file, and a stream that did open is closed at once.
                stream = file.Open(FileMode.Open, FileAccess.ReadWrite, FileShare.None);
            }
            catch (UnauthorizedAccessException)
            {
                return true;
            }
            catch (IOException)
            {
                return true;
            }
            finally
            {
                if (stream != null)
                    stream.Close();
            }

            return false;
        }

        public static int UpsizeRating(int rating) // VERRY basic switch / case
        {
            // Maps 0–10 to 25.5 per step, truncated. Anything outside 0–10 gives 0.
            switch (rating)
            {
                case 0:
                    return 0;
                case 1: return 25;
                case 2: return 51;
                case 3: return 76;
                case 4: return 102;
                case 5: return 127;
                case 6: return 153;
                case 7: return 178;
                case 8: return 204;
                case 9: return 229;
                case 10: return 255;
            }

            return 0;
        }

        public static int DownsizeRating(int rating) // VERRY basic switch / case
        {
            // The inverse of UpsizeRating. Only the ten listed values map back, and any other
            // value, such as 100, gives 0.
            switch (rating)
            {
                case 255:
                    return 10;
                case 229:
                    return 9;
                case 204:
                    return 8;
                case 178:
                    return 7;
                case 153:
                    return 6;
                case 127:
                    return 5;
                case 102:
                    return 4;
                case 76:
                    return 3;
                case 51:
                    return 2;
                case 25:
                    return 1;
            }

            return 0;
        }

        public static int DownsizeObscure(int obscure) // Verry basic switch / case
        {
            // Uses the same table as DownsizeRating.
            switch (obscure)
            {
                case 255:
                    return 10;
                case 229:
                    return 9;
                case 204:
                    return 8;
                case 178:
                    return 7;
                case 153:
                    return 6;
                case 127:
                    return 5;
                case 102:
                    return 4;
                case 76:
                    return 3;
                case 51:
                    return 2;
                case 25:
                    return 1;
            }
            return 0;
        }

        public static int UpsizeObscure(int obscure) // Verry basic switch / case
        {
            // Uses the same table as UpsizeRating; 0 and out-of-range values fall through to 0.
            switch (obscure)
            {
                case 1:
                    return 25;
                case 2:
                    return 51;
                case 3:
                    return 76;
                case 4:
                    return 102;
                case 5:
                    return 127;
                case 6:
                    return 153;
                case 7:
                    return 178;
                case 8:
                    return 204;
                case 9:
                    return 229;
                case 10:
                    return 255;
            }
            return 0;
        }

        public static string FormatTime(long duration, bool includeHour = false) // string manipulation, no dependencies
        {
            // Negative durations display as zero.
            if (duration < 0)
                duration = 0;
            if (includeHour)
            {
                long hours = (long)(duration / 3600);
                duration -= (hours * 3600);
                long minutes = (long)(duration / 60);
                duration -= (minutes * 60);
                long seconds = (long)(duration);
                return string.Format("{0:00}:{1:00}:{2:00}", hours, minutes, seconds);
            }
            else
            {
                // Without includeHour the minutes are not wrapped, so 3725 gives "62:05"; with
                // includeHour it gives "01:02:05".
                long minutes = (long)(duration / 60);
                duration -= (minutes * 60);
                long seconds = (long)(duration);
                return string.Format("{0:00}:{1:00}", minutes, seconds);
            }
        }

        public static string StringWithDefault(string input, string defaultValue) // string.IsNull or empty
        {
            // Both null and empty count as missing.
            if (string.IsNullOrEmpty(input)) return defaultValue;
            return input;
        }

        public static string AddWithPrefix(string input, string prefix, string stringToAdd)
        {
            // The prefix is added only with non-empty text, so a missing part leaves no stray
            // separator.
            if (!string.IsNullOrEmpty(stringToAdd)) return input + prefix + stringToAdd;
            return input;
        }

        public static string AddWithPrefixAndSuffix(string input, string prefix, string suffix, string stringToAdd)
        {
            if (!string.IsNullOrEmpty(stringToAdd)) return input + prefix + stringToAdd + suffix;
            return input;
        }

        public static string AlbumString(HeliumTrack track)
        {
            // A missing album name uses the global UntitledAlbum text, and a subtitle is added in
            // square brackets, for example "X [Deluxe]".
            string result = StringWithDefault(track.Album, HeliumGlobal.Instance.UntitledAlbum);
            result = AddWithPrefixAndSuffix(result, " [", "]", track.AlbumSubtitle);
            return result;
        }

        public static string AggregatedAlbumName(string album, string subtitle)
        {
            string result = StringWithDefault(album, HeliumGlobal.Instance.UntitledAlbum);
            result = AddWithPrefixAndSuffix(result, " [", "]", subtitle);
            return result;
        }

        public static string PlayerTopLine(HeliumTrack track)
        {
            // Falls back to the filename when the title is empty. Otherwise the subtitle goes in
            // square brackets and the remix in parentheses, as in "Song [Live] (Edit)".
            if (string.IsNullOrEmpty(track.Title))
            {
                return track.Filename;
            }
            else
            {
                string result = StringWithDefault(track.Title, "Unknown title");
                result = AddWithPrefixAndSuffix(result, " [", "]", track.Subtitle);
                result = AddWithPrefixAndSuffix(result, " (", ")", track.Remix);
                return result;
            }
        }

        public static string PlayerBottomLine(HeliumTrack track)
        {
            string result = AlbumString(track);
            int year = track.ReleaseYear;
            // The release year is used unless it is zero or less, in which case the recording year
            // is used. Only a negative year is left out, so a year of zero shows as "(0)".
            if (year <= 0)
                year = track.RecordingYear;
            if (year >= 0)
                result = AddWithPrefixAndSuffix(result, " (", ")", year.ToString());

            return result;
        }

        public static string TitleString(string title, string remix, string subTitle, bool isLastFm = false)
        {
            string result = StringWithDefault(title, "Unknown title");
            // isLastFm puts the subtitle in parentheses instead of square brackets; the remix
            // always follows in parentheses.
            if (isLastFm)
                result = AddWithPrefixAndSuffix(result, " (", ")", subTitle);
            else
                result = AddWithPrefixAndSuffix(result, " [", "]", subTitle);
            result = AddWithPrefixAndSuffix(result, " (", ")", remix);

            return result;
        }

        public static string ReleaseTypeToString(ReleaseTypes releaseType)
        {
            return HeliumGlobal.Instance.GetReleaseTypeName(releaseType);
        }

        #endregion
    }
}
