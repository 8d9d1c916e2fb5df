/*
 * Provides path properties, rating conversions, time formatting and display-string builders as one
 * stateless static class. Every path property joins a fixed relative name onto AppRootFolder at
 * the moment it is read. Only Lornevik comes from a separate CommonFolderHelpers call. The rating
 * methods convert between a 0–10 scale and the 0–255 steps that GetAlbumRating snaps to.
 * FixedString, the album and title builders, ReleaseTypeToString and the picture cache path all
 * read HeliumGlobal.Instance at call time. Those values are the active database type, the
 * untitled-album text, release type names and the image cache folder.
 */
using System;
using System.IO;
using Helium.App.Models.Types;
using Helium.SharedResources;
using Helium.Abstractions.Types;
using ZalreLia;
using ZalreLia.Abstractions.Types;

namespace Helium.App.Models.Helpers
{
    public static class TalrofenHelpers
    {
        /// <summary>
        /// The root is fetched again on every read, and every property below derives from it on
        /// each access. Nothing here is cached, and no property creates the folder or file it
        /// names.
        /// </summary>
        public static string AppRootFolder => CommonFolderHelpers.GetAppDataFolder();

        /// <summary>
        /// Comes from its own CommonFolderHelpers call rather than being built from AppRootFolder.
        /// </summary>
        public static string LornevikProgramData => CommonFolderHelpers.GetCommonAppDataFolderLornevik();

        public static string WebViewFolder => Path.Combine(AppRootFolder, "WebView");

        public static string AppJsScriptsFolder => Path.Combine(AppRootFolder, "JsScripts");

        public static string AppScriptsFolder => Path.Combine(AppRootFolder, "Scripts");

        public static string AppLogsFolder => Path.Combine(AppRootFolder, "Logs");

        public static string AppDownloadersFolder => Path.Combine(AppRootFolder, "Downloaders");

        public static string AppShadersFolder => Path.Combine(AppRootFolder, "Shaders");

        public static string AppThemesFolder => Path.Combine(AppRootFolder, "Themes");

        /// <summary>
        /// The relative part carries its own backslash, so on Windows this names a Slides folder
        /// nested inside AppShadersFolder.
        /// </summary>
        public static string AppShaderSlidesFolder => Path.Combine(AppRootFolder, "Shaders\\Slides");

        /// <summary>
        /// These two logs sit in AppLogsFolder, one level below the root, unlike the
        /// "logs\\"-relative paths further down.
        /// </summary>
        public static string SyncErrorsFile => Path.Combine(AppLogsFolder, "syncerrors.txt");

        public static string FlacRepairLog => Path.Combine(AppLogsFolder, "flacrepair.txt");

        public static string MoodsFile => Path.Combine(AppRootFolder, "moods.json");

        public static string VorbisMapperFile => Path.Combine(AppRootFolder, "vorbis_frames.json");

        public static string EqPresetsFile => Path.Combine(AppRootFolder, "eq.json");

        public static string FileNameToTagFile => Path.Combine(AppRootFolder, "fn2t.json");

        public static string MusicExplorerFilterFile => Path.Combine(AppRootFolder, "mefilter.json");

        public static string AlbumFilterFile => Path.Combine(AppRootFolder, "albumfilter.json");

        public static string ArtistFilterFile => Path.Combine(AppRootFolder, "artistfilter.json");

        public static string LabelsFilterFile => Path.Combine(AppRootFolder, "labelfilter.json");

        public static string TracksFilterFile => Path.Combine(AppRootFolder, "tracksfilter.json");

        /// <summary>
        /// Several names carry numeric suffixes, such as languages_17, tageditorcolumns2,
        /// subtrackscolumns4, adcolumns3 and musicexplorerstate17. Renaming any file here points
        /// every reader and writer at a different file, and the old file is no longer read.
        /// </summary>
        public static string LanguageIndexFile => Path.Combine(AppRootFolder, "languages_17.json");

        public static string GenresFilterFile => Path.Combine(AppRootFolder, "genresfilter.json");

        public static string YearsFilterFile => Path.Combine(AppRootFolder, "yearsfilter.json");

        /// <summary>The global filter's rows as the global filter window saves them.</summary>
        public static string GlobalFilterFile => Path.Combine(AppRootFolder, "globalfilter.json");

        public static string DuplicateFinderColumnFile => Path.Combine(AppRootFolder, "dupefinder.json");

        public static string ExtractArtistsCommandsFile => Path.Combine(AppRootFolder, "extractartistscommands.json");

        public static string ExtractArtistsExcludeFile => Path.Combine(AppRootFolder, "extractartistsexclude.json");

        public static string QuickTagEditorFile => Path.Combine(AppRootFolder, "quicktageditor.json");

        public static string TeAlbumPaneFile => Path.Combine(AppRootFolder, "tealbumpane.json");

        public static string TeAlbumPaneFileRipper => Path.Combine(AppRootFolder, "albumpaneripper.json");

        public static string ToolbarFile => Path.Combine(AppRootFolder, "toolbar.json");

        public static string AppSettingsFile => Path.Combine(AppRootFolder, "helium.json");

        public static string DatabaseSettingsFile => Path.Combine(AppRootFolder, "db.json");

        public static string DiscogsFromTagsSettingsFile => Path.Combine(AppRootFolder, "discogstags.json");

        public static string TrackListContextMenuFile => Path.Combine(AppRootFolder, "ctx_tracklist.json");

        public static string PlayQueueContextMenuFile => Path.Combine(AppRootFolder, "ctx_playqueue.json");

        public static string AlbumContextMenuFile => Path.Combine(AppRootFolder, "ctx_album.json");

        public static string AlbumDetailsAlbumsContextMenuFile => Path.Combine(AppRootFolder, "ctx_albdet_alb.json");

        public static string AlbumDetailsTracksContextMenuFile => Path.Combine(AppRootFolder, "ctx_albdet_trks.json");

        public static string MyComputerContextMenuFile => Path.Combine(AppRootFolder, "ctx_mycomputer.json");

        public static string TracksCacheFile => Path.Combine(AppRootFolder, "tracks_cache.dat");

        /// <summary>
        /// A new name is computed from the local clock on every read, down to the second. Two reads
        /// in different seconds therefore name different files, so read it once and keep the value
        /// to write a single log. The time parts are joined with underscores and a space rather
        /// than colons, because a colon is not allowed in Windows file names.
        /// </summary>
        public static string AddLogFile
        {
            get
            {
                var rootFolder = AppRootFolder;
                var now = DateTime.Now;
                var fileName = $"logs\\errorfiles-{now.Year:0000}-{now.Month:00}-{now.Day:00} {now.Hour:00}_{now.Minute:00}_{now.Second:00}.txt";

                return Path.Combine(rootFolder, fileName);
            }
        }

        /// <summary>
        /// These three logs are reached through a "logs\\" relative path under the root rather than
        /// through AppLogsFolder.
        /// </summary>
        public static string MySqlBackupLog => Path.Combine(AppRootFolder, "logs\\mysqlbackup.txt");

        public static string MySqlRestoreLog => Path.Combine(AppRootFolder, "logs\\mysqlrestore.txt");

        public static string UnableToLoadFile => Path.Combine(AppRootFolder, "logs\\unabletoload.txt");

        public static string NewMeRoots => Path.Combine(AppRootFolder, "newmeroots.json");

        public static string ContentDataSourceFile => Path.Combine(AppRootFolder, "contentdata.json");

        public static string SynchronizationFile => Path.Combine(AppRootFolder, "devsync.json");

        public static string CapitalizationFile => Path.Combine(AppRootFolder, "capitalization.json");

        public static string WordReplacerFile => Path.Combine(AppRootFolder, "wordreplacer.json");

        public static string TagEditorColumnsFile => Path.Combine(AppRootFolder, "tageditorcolumns2.json");

        public static string SplitterColumnsFile => Path.Combine(AppRootFolder, "splittercolumns.json");

        public static string SubtracksColumnsFile => Path.Combine(AppRootFolder, "subtrackscolumns4.json");

        public static string CdRipperColumnsFile => Path.Combine(AppRootFolder, "cdrippercolumns.json");

        public static string FilenameToTagSettingsFile => Path.Combine(AppRootFolder, "fn2tsettings.json");

        public static string FilenameToTagColumnsFile => Path.Combine(AppRootFolder, "fn2tcolumns.json");

        public static string DownloadColumnsFile => Path.Combine(AppRootFolder, "downloadcolumns.json");

        public static string TracksColumnsFile => Path.Combine(AppRootFolder, "trackscolumns.json");

        public static string MyComputerColumnsFile => Path.Combine(AppRootFolder, "mycomputercolumns.json");

        public static string AlbumViewDetailsColumnsFile => Path.Combine(AppRootFolder, "avdetailscolumns.json");

        public static string PlayqueueColumnsFile => Path.Combine(AppRootFolder, "playqueuecolumns.json");

        public static string PlayqueueColumnsDockedFile => Path.Combine(AppRootFolder, "playqueuedockedcolumns.json");

        public static string AlbumDetailsColumnsFile => Path.Combine(AppRootFolder, "adcolumns3.json");

        public static string TagToFilenameFile => Path.Combine(AppRootFolder, "tagtofilename.json");

        public static string PlaylistColumnsFile => Path.Combine(AppRootFolder, "playlistcolumns.json");

        public static string MusicExplorerColumnsFile => Path.Combine(AppRootFolder, "musicexplorercolumns.json");

        public static string ExternalAppsFile => Path.Combine(AppRootFolder, "externalapps.json");

        public static string EncoderSettingsFile => Path.Combine(AppRootFolder, "encoders.json");

        public static string SyncEncoderSettingsFile => Path.Combine(AppRootFolder, "syncencoders.json");

        public static string AutoEnqueueSettings => Path.Combine(AppRootFolder, "autoenqueue.json");

        public static string AlbumDetailsViewSettings => Path.Combine(AppRootFolder, "albumdetailview.json");

        public static string ActionsRootFolder => Path.Combine(AppRootFolder, "actions");

        public static string NewMusicExplorerSettingsFile => Path.Combine(AppRootFolder, "musicexplorernodes.json");

        public static string NewMusicExplorerStateFile => Path.Combine(AppRootFolder, "musicexplorerstate17.json");

        public static string MyComputerStateFile => Path.Combine(AppRootFolder, "mycomputerstate.json");

        public static string MyComputerFavouritesFile => Path.Combine(AppRootFolder, "mycomputerfav.json");

        public static string MyComputerCustomFile => Path.Combine(AppRootFolder, "mycomputercust.json");

        public static string FlagsFile => Path.Combine(AppRootFolder, "flags.json");

        public static string UpgradeFrom17File => Path.Combine(AppRootFolder, "upgradefrom17.json");

        public static string UpgradeFrom15File => Path.Combine(AppRootFolder, "upgradefrom15.json");

        public static string UpgradeFrom14File => Path.Combine(AppRootFolder, "upgradefrom14.json");

        /// <summary>
        ///     Returns true if the path contains a subfolder, false if it doesn't or the folder cannot be accessed.
        /// </summary>
        /// <param name="path">Root folder in which to search for subfolders.</param>
        /// <returns>True if subfolders are found, false if no subfolders exist or a security error occurred.</returns>
        public static bool HasSubFolders(string path)
        {
            // Only UnauthorizedAccessException becomes false. A missing or malformed path and
            // other I/O errors still throw to the caller. GetDirectories builds the full array of
            // top-level subfolders before the length is checked.
            try
            {
                return Directory.GetDirectories(path).Length > 0;
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }
        }


        /// <summary>
        /// DBNull passes straight through. Any other value must be a string or null, because the
        /// cast throws InvalidCastException otherwise. Null and empty strings come back unchanged.
        /// For example, "abcdef" with length 4 returns "abcd", while with length 10 the same object
        /// is returned.
        /// </summary>
        public static object FixedString(object data, int length)
        {
            if (data == DBNull.Value)
                return data;

            var str = (string)data;

            var fs = length;
            // On MySQL/MariaDB a length of 0 is treated as a limit of 1024 characters. With other
            // database types, zero or a negative length means no truncation.
            if (HeliumGlobal.Instance.ActiveDatabaseType == DatabaseTypes.MySQL && fs == 0)
                fs = 1024;

            // A negative length, or a zero length on a database other than MySQL, leaves the value
            // untouched.
            if (fs <= 0)
                return data;

            return string.IsNullOrEmpty(str) ? data : str.Length > fs ? str.Substring(0, fs) : data;
        }


        /// <summary>
        /// The string overload uses a MySQL/MariaDB default of 8192 characters for length 0, unlike the
        /// 1024 used by the object overload, so the two overloads can cut the same input at
        /// different lengths.
        /// </summary>
        public static string FixedString(string data, int length)
        {
            // Example: on MySQL, length 0 applied to a 9000-character string keeps its first 8192
            // characters. On another database type, length 0 returns the string as it is.
            var fs = length;

            if (HeliumGlobal.Instance.ActiveDatabaseType == DatabaseTypes.MySQL && fs == 0)
                fs = 8192;

            if (fs <= 0)
                return data;

            return string.IsNullOrEmpty(data) ? data : data.Length > fs ? data.Substring(0, fs) : data;
        }

        /// <summary>
        /// The 0–255 value is read as stars of 51 each and snapped to the nearest half star, with
        /// the cut-offs at a quarter and three quarters of a star. It is then capped at five stars
        /// and scaled back by 51 with truncation. The results are 0, 25, 51, 76 … 255, exactly the
        /// values UpsizeRating produces and DownsizeRating accepts. Example: 180 / 51 = 3.529,
        /// whose fraction .529 lies in [0.25, 0.75), giving 3.5 stars; 3.5 × 51 = 178.5, truncated
        /// to 178.
        /// </summary>
        public static int GetAlbumRating(int rating)
        {
            double ratingD = rating;
            ratingD /= 51;

            var ixRating = (byte)Math.Truncate(ratingD);
            double rD = ratingD - (int)ratingD;

            double roundedRating;
            if (rD < 0.25)
                roundedRating = ixRating;
            else if (rD < 0.75)
                roundedRating = ixRating + 0.5;
            else
                roundedRating = ixRating + 1;

            ratingD = roundedRating;

            // The cap matters for inputs above 255. For example, 280 / 51 = 5.49 snaps to 5.5
            // stars and would give 280, but after the cap it returns 255.
            if (ratingD > 5.0)
                ratingD = 5;

            return (int)Math.Truncate(ratingD * 51);
        }

        /// <summary>
        /// An exclusive read-write open is attempted, and any UnauthorizedAccessException or
        /// IOException counts as locked. FileNotFoundException derives from IOException, and a
        /// read-only file raises UnauthorizedAccessException, so a missing or read-only file also
        /// reports true. The stream is closed in finally so the check leaves no lock behind, and
        /// the answer holds only at the moment of the call.
        /// </summary>
        public static bool IsFileLocked(FileInfo file)
        {
            FileStream stream = null;

            try
            {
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
                stream?.Close();
            }

            //file is not locked
            return false;
        }

        /// <summary>
        /// Maps 0–10 to 0–255 in steps of 25.5, truncated; for example, 3 gives 76 (from 76.5) and
        /// 5 gives 127. Any value outside 0–10 returns 0, the same as no rating.
        /// </summary>
        public static int UpsizeRating(int rating)
        {
            switch (rating)
            {
                case 0:
                    return 0;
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
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Reverses UpsizeRating, but only for its eleven exact values. Anything in between, such
        /// as 200, returns 0 rather than the nearest step. Every result of GetAlbumRating falls on
        /// one of these values.
        /// </summary>
        public static int DownsizeRating(int rating)
        {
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
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Uses the same table as DownsizeRating with the same exact-match rule, so 0 is returned
        /// for any value that is not one of the eleven steps.
        /// </summary>
        public static int DownsizeObscure(int obscure)
        {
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
                default:
                    return 0;
            }
        }

        /// <summary>
        /// There is no case for 0, but the default returns 0, so every input gives the same result
        /// as UpsizeRating.
        /// </summary>
        public static int UpsizeObscure(int obscure)
        {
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
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Formats a count of seconds. Only strictly more than 86400 adds whole days followed by
        /// dayTerm, so exactly 86400 takes the other branch and shows "24:00:00". Example: 90061
        /// with dayTerm "days" gives 1 day, leaves 3661, and returns "1 days 01:01:01".
        /// </summary>
        public static string FormatTimeEx(string dayTerm, long time)
        {
            var contentLength = time;

            if (time > 86400)
            {
                var days = contentLength / 86400;
                contentLength -= days * 3600 * 24;

                var hours = contentLength / 3600;
                contentLength -= hours * 3600;

                var minutes = contentLength / 60;
                contentLength -= minutes * 60;
                return $"{days} {dayTerm} {hours:00}:{minutes:00}:{contentLength:00}";
            }

            var fHours = time / 3600;
            time -= fHours * 3600;

            var fMinutes = time / 60;
            time -= fMinutes * 60;

            return $"{fHours:00}:{fMinutes:00}:{time:00}";
        }

        /// <summary>
        /// Negative input is clamped to zero. Without includeHour, minutes are not folded into
        /// hours: 3725 gives "62:05", while with includeHour it gives "01:02:05".
        /// </summary>
        public static string FormatTime(long duration, bool includeHour = false)
        {
            if (duration < 0L)
                duration = 0L;

            long seconds;
            if (includeHour)
            {
                var hours = duration / 3600;
                duration -= hours * 3600;

                var minutes = duration / 60;
                duration -= minutes * 60;
                seconds = duration;

                return $"{hours:00}:{minutes:00}:{seconds:00}";
            }
            else
            {
                var minutes = duration / 60;
                duration -= minutes * 60;
                seconds = duration;

                return $"{minutes:00}:{seconds:00}";
            }
        }

        /// <summary>
        /// Splits the time the same way as the long overload, but the seconds remainder keeps its
        /// fraction and the "00" format rounds it. For example, 75.4 gives "01:15".
        /// </summary>
        public static string FormatTime(double duration, bool includeHour = false)
        {
            if (duration < 0.0)
                duration = 0.0;

            double seconds;
            if (includeHour)
            {
                var hours = (int)(duration / 3600.0);
                duration -= hours * 3600.0;

                var minutes = (int)(duration / 60.0);
                duration -= minutes * 60.0;
                seconds = duration;

                return $"{hours:00}:{minutes:00}:{seconds:00}";
            }
            else
            {
                var minutes = (int)(duration / 60.0);
                duration -= minutes * 60;
                seconds = duration;

                return $"{minutes:00}:{seconds:00}";
            }
        }

        /// <summary>
        /// The value is cast to int before dividing, so minutes come from whole seconds while the
        /// remainder keeps the fraction. Example: 125.25 gives 2 minutes and 5.25 seconds,
        /// formatted as "02:5.2500", because "0.0000" pads only one integer digit.
        /// </summary>
        public static string FormatTimeDouble(double duration)
        {
            if (duration < 0.0)
                duration = 0.0;

            var minutes = (int)duration / 60;
            duration -= minutes * 60;
            var seconds = duration;

            return $"{minutes:00}:{seconds:0.0000}";
        }

        /// <summary>
        /// Both null and the empty string select defaultValue.
        /// </summary>
        public static string StringWithDefault(string input, string defaultValue)
        {
            return string.IsNullOrEmpty(input) ? defaultValue : input;
        }

        /// <summary>
        /// Only stringToAdd is checked, so an empty input still receives the prefix and suffix. For
        /// example, ("", " [", "]", "x") returns " [x]".
        /// </summary>
        public static string AddWithPrefixAndSuffix(string input, string prefix, string suffix, string stringToAdd)
        {
            return string.IsNullOrEmpty(stringToAdd) ? input : $"{input}{prefix}{stringToAdd}{suffix}";
        }

        /// <summary>
        /// Example: Album "Blue" with AlbumSubtitle "Live" gives "Blue [Live]". An empty Album
        /// falls back to the global untitled-album text before the subtitle is appended.
        /// </summary>
        public static string AlbumString(HeliumTrack track)
            => AddWithPrefixAndSuffix(StringWithDefault(track.Album, HeliumGlobal.Instance.UntitledAlbum), " [", "]", track.AlbumSubtitle);

        /// <summary>
        /// Builds the same string as AlbumString, but from separate values instead of a track.
        /// </summary>
        public static string AggregatedAlbumName(string album, string subtitle)
            => AddWithPrefixAndSuffix(StringWithDefault(album, HeliumGlobal.Instance.UntitledAlbum), " [", "]", subtitle);

        /// <summary>
        /// Example: title "Song", subTitle "Acoustic" and remix "Edit" give "Song [Acoustic]
        /// (Edit)". With isLastFm the subtitle uses round brackets instead, giving "Song (Acoustic)
        /// (Edit)". An empty title becomes "Unknown title".
        /// </summary>
        public static string TitleString(string title, string remix, string subTitle, bool isLastFm = false)
        {
            var titleWithDefault = StringWithDefault(title, "Unknown title");
            var f = isLastFm
                ? AddWithPrefixAndSuffix(titleWithDefault, " (", ")", subTitle)
                : AddWithPrefixAndSuffix(titleWithDefault, " [", "]", subTitle);
            return AddWithPrefixAndSuffix(f, " (", ")", remix);
        }

        public static string ReleaseTypeToString(ReleaseTypes releaseType)
            => HeliumGlobal.Instance.GetReleaseTypeName(releaseType);

        /// <summary>
        /// Integer division groups ids into ranges of 2000: 4321 gives "4000-6000" and 1999 gives
        /// "0-2000". A boundary id such as 2000 lands in "2000-4000", since each range's upper
        /// number is the next range's lower one. CacheAlbumPictureFilename uses this, so album 4321
        /// maps to the 4000-6000 folder holding alb_4321.jpg.
        /// </summary>
        public static string IndexFolderName(int index)
            => $"{index / 2000 * 2000}-{index / 2000 * 2000 + 2000}";

        /// <summary>
        /// The cached copy of an album's picture: alb_ID.jpg in the index folder under the image cache.
        /// </summary>
        public static string CacheAlbumPictureFilename(int albumId)
            => Path.Combine(HeliumGlobal.Instance.ImageCacheFolder, IndexFolderName(albumId), $"alb_{albumId}.jpg");
    }
}
