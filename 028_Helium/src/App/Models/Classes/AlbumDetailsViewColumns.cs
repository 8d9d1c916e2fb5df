/*
 * Describes the album details grid's columns by fixed string names and keeps their layout in a
 * JSON settings file. Widths and visibility are read from static state in
 * AlbumDetailsColumnHolder, and width changes are written back to it. LoadColumns reads the saved
 * list and rewrites custom-column unique names. It then appends any default column missing from
 * the file, so a saved layout always covers every column DefaultColumns knows. Resizes reach disk
 * through ScheduleSave, which waits 500 ms of quiet and then reloads the file. It copies the
 * current holder widths into the reloaded list and writes it back, so visibility and order stored
 * in the file stay as they were.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading;
using System.Windows;
using Helium.App.Models.Helpers;
using Helium.App.Models.Types;

namespace Helium.App.Models.Classes
{
    /// <summary>
    /// Static-only helper with no instance state; every member reads or writes the static holder,
    /// the global instance or the settings file.
    /// </summary>
    public class AlbumDetailsViewColumns
    {
        /// <summary>
        /// These names are the keys of every switch below and the ColumnName values stored in the
        /// settings file, so renaming one breaks matching against files already saved.
        /// </summary>
        public const string FavColumn = "FavColumn";
        public const string ArtistColumn = "ArtistColumn";
        public const string TitleColumn = "TitleColumn";
        public const string GenreColumn = "GenreColumn";
        public const string DurationColumn = "DurationColumn";
        public const string RatingColumn = "RatingColumn";
        public const string TrackColumn = "TrackColumn";
        public const string CdColumn = "CdColumn";
        public const string BpmColumn = "BpmColumn";
        public const string BitrateColumn = "BitrateColumn";
        public const string FreqColumn = "FreqColumn";
        public const string FileTypeColumn = "FileTypeColumn";
        public const string PathColumn = "PathColumn";
        public const string FilenameColumn = "FilenameColumn";
        public const string Custom1Column = "Custom1Column";
        public const string Custom2Column = "Custom2Column";
        public const string Custom3Column = "Custom3Column";
        public const string Custom4Column = "Custom4Column";
        public const string Custom5Column = "Custom5Column";
        public const string Custom6Column = "Custom6Column";
        public const string Custom7Column = "Custom7Column";
        public const string Custom8Column = "Custom8Column";
        public const string Custom9Column = "Custom9Column";
        public const string Custom10Column = "Custom10Column";
        public const string MoodColumn = "MoodColumn";
        public const string PreferenceColumn = "PreferenceColumn";
        public const string SituationColumn = "SituationColumn";
        public const string TemperatureColumn = "TemperatureColumn";
        public const string InitialKeyColumn = "InitialKeyColumn";
        /// <summary>
        /// AlbumInfoColumn is not a track column: it is absent from TrackColumns and
        /// DefaultColumns. Its width comes from HeliumGlobal, and ColumnVisible falls to its
        /// default branch for it.
        /// </summary>
        public const string AlbumInfoColumn = "AlbumInfoColumn";

        /// <summary>
        /// The position of a name in this array is its track index for SlotOf, so entries must not
        /// be reordered. It holds 29 names, the same columns in the same order as DefaultColumns.
        /// An unknown name passed to SlotOf gives Array.IndexOf a result of -1, which is passed on
        /// unchanged as the track index.
        /// </summary>
        public static readonly string[] TrackColumns =
        [
            FavColumn,
            ArtistColumn,
            TitleColumn,
            GenreColumn,
            DurationColumn,
            RatingColumn,
            TrackColumn,
            CdColumn,
            BpmColumn,
            BitrateColumn,
            FreqColumn,
            FileTypeColumn,
            PathColumn,
            FilenameColumn,
            Custom1Column,
            Custom2Column,
            Custom3Column,
            Custom4Column,
            Custom5Column,
            Custom6Column,
            Custom7Column,
            Custom8Column,
            Custom9Column,
            Custom10Column,
            MoodColumn,
            PreferenceColumn,
            SituationColumn,
            TemperatureColumn,
            InitialKeyColumn,
        ];

        /// <summary>
        /// Columns whose width is fixed and never changed by resizing.
        /// </summary>
        private static readonly HashSet<string> FixedWidthColumns = ["FavColumn", "RatingColumn"];

        /// <summary>
        /// Maps a track column index to its current slot in the reorderable grid.
        /// </summary>
        public static int SlotOfTrackIndex(int trackIndex) => AlbumDetailsColumnHolder.TrackColumnSlots[trackIndex];

        /// <summary>
        /// Looks up the slot currently holding the named track column.
        /// </summary>
        public static int SlotOf(string columnName) => SlotOfTrackIndex(Array.IndexOf(TrackColumns, columnName));

        /// <summary>
        /// Returns the column currently occupying the given slot.
        /// </summary>
        public static string ColumnAt(int slot) => AlbumDetailsColumnHolder.SlotColumns[slot];

        /// <summary>
        /// Builds a new list on every call, so LoadColumns can set DisplayIndex on the returned
        /// items without affecting later callers. Custom columns get UniqueName "Custom1" to
        /// "Custom10" rather than their ColumnName. LoadColumns rewrites saved files to the same
        /// form. Temperature and Initial key start hidden; all other columns start visible.
        /// </summary>
        private static List<ColumnItem> DefaultColumns()
        {
            // The widths here are the starting layout only; once running, ColumnWidth reads the
            // holder, except for Fav (28) and Rating (86), which it returns as constants equal to
            // these defaults.
            return
            [
                new ColumnItem { DisplayName = "Fav", ColumnName = FavColumn, UniqueName = FavColumn, Visible = true, Width = 28 },
                new ColumnItem { DisplayName = "Artist", ColumnName = ArtistColumn, UniqueName = ArtistColumn, Visible = true, Width = 150 },
                new ColumnItem { DisplayName = "Title", ColumnName = TitleColumn, UniqueName = TitleColumn, Visible = true, Width = 150 },
                new ColumnItem { DisplayName = "Genre", ColumnName = GenreColumn, UniqueName = GenreColumn, Visible = true, Width = 128 },
                new ColumnItem { DisplayName = "Duration", ColumnName = DurationColumn, UniqueName = DurationColumn, Visible = true, Width = 64 },
                new ColumnItem { DisplayName = "Rating", ColumnName = RatingColumn, UniqueName = RatingColumn, Visible = true, Width = 86 },
                new ColumnItem { DisplayName = "Track", ColumnName = TrackColumn, UniqueName = TrackColumn, Visible = true, Width = 64 },
                new ColumnItem { DisplayName = "Cd", ColumnName = CdColumn, UniqueName = CdColumn, Visible = true, Width = 64 },
                new ColumnItem { DisplayName = "Bpm", ColumnName = BpmColumn, UniqueName = BpmColumn, Visible = true, Width = 64 },
                new ColumnItem { DisplayName = "Bitrate", ColumnName = BitrateColumn, UniqueName = BitrateColumn, Visible = true, Width = 64 },
                new ColumnItem { DisplayName = "Freq", ColumnName = FreqColumn, UniqueName = FreqColumn, Visible = true, Width = 64 },
                new ColumnItem { DisplayName = "File type", ColumnName = FileTypeColumn, UniqueName = FileTypeColumn, Visible = true, Width = 72 },
                new ColumnItem { DisplayName = "Path", ColumnName = PathColumn, UniqueName = PathColumn, Visible = true, Width = 150 },
                new ColumnItem { DisplayName = "Filename", ColumnName = FilenameColumn, UniqueName = FilenameColumn, Visible = true, Width = 150 },
                new ColumnItem { DisplayName = "Custom1", ColumnName = Custom1Column, UniqueName = "Custom1", Visible = true, Width = 150 },
                new ColumnItem { DisplayName = "Custom2", ColumnName = Custom2Column, UniqueName = "Custom2", Visible = true, Width = 150 },
                new ColumnItem { DisplayName = "Custom3", ColumnName = Custom3Column, UniqueName = "Custom3", Visible = true, Width = 150 },
                new ColumnItem { DisplayName = "Custom4", ColumnName = Custom4Column, UniqueName = "Custom4", Visible = true, Width = 150 },
                new ColumnItem { DisplayName = "Custom5", ColumnName = Custom5Column, UniqueName = "Custom5", Visible = true, Width = 150 },
                new ColumnItem { DisplayName = "Custom6", ColumnName = Custom6Column, UniqueName = "Custom6", Visible = true, Width = 150 },
                new ColumnItem { DisplayName = "Custom7", ColumnName = Custom7Column, UniqueName = "Custom7", Visible = true, Width = 150 },
                new ColumnItem { DisplayName = "Custom8", ColumnName = Custom8Column, UniqueName = "Custom8", Visible = true, Width = 150 },
                new ColumnItem { DisplayName = "Custom9", ColumnName = Custom9Column, UniqueName = "Custom9", Visible = true, Width = 150 },
                new ColumnItem { DisplayName = "Custom10", ColumnName = Custom10Column, UniqueName = "Custom10", Visible = true, Width = 150 },
                new ColumnItem { DisplayName = "Mood", ColumnName = MoodColumn, UniqueName = MoodColumn, Visible = true, Width = 150 },
                new ColumnItem { DisplayName = "Preference", ColumnName = PreferenceColumn, UniqueName = PreferenceColumn, Visible = true, Width = 150 },
                new ColumnItem { DisplayName = "Situation", ColumnName = SituationColumn, UniqueName = SituationColumn, Visible = true, Width = 150 },
                new ColumnItem { DisplayName = "Temperature", ColumnName = TemperatureColumn, UniqueName = TemperatureColumn, Visible = false, Width = 100 },
                new ColumnItem { DisplayName = "Initial key", ColumnName = InitialKeyColumn, UniqueName = InitialKeyColumn, Visible = false, Width = 64 }
            ];
        }
        /// <summary>
        /// Loads the column layout from the settings file, falling back to the defaults
        /// </summary>
        public static List<ColumnItem> LoadColumns()
        {
            // With no settings file yet, the defaults are returned as is and nothing is written;
            // the file first appears when SaveColumns runs.
            if (!File.Exists(TalrofenHelpers.AlbumDetailsViewSettings))
            {
                return DefaultColumns();
            }

            try
            {
                var json = File.ReadAllText(TalrofenHelpers.AlbumDetailsViewSettings);
                // Malformed JSON makes Deserialize throw. A file holding the literal null makes it
                // return null, and the foreach below then throws. Both cases land in the catch and
                // yield the defaults.
                var columns = JsonSerializer.Deserialize<List<ColumnItem>>(json);
                foreach (var column in columns)
                {

                    // A saved UniqueName of the form "CustomNColumn" is changed to "CustomN", the
                    // form DefaultColumns uses. Any other UniqueName, including other custom
                    // spellings, passes through untouched.
                    switch (column.UniqueName)
                    {
                        case Custom1Column:
                            column.UniqueName = "Custom1";
                            break;
                        case Custom2Column:
                            column.UniqueName = "Custom2";
                            break;
                        case Custom3Column:
                            column.UniqueName = "Custom3";
                            break;
                        case Custom4Column:
                            column.UniqueName = "Custom4";
                            break;
                        case Custom5Column:
                            column.UniqueName = "Custom5";
                            break;
                        case Custom6Column:
                            column.UniqueName = "Custom6";
                            break;
                        case Custom7Column:
                            column.UniqueName = "Custom7";
                            break;
                        case Custom8Column:
                            column.UniqueName = "Custom8";
                            break;
                        case Custom9Column:
                            column.UniqueName = "Custom9";
                            break;
                        case Custom10Column:
                            column.UniqueName = "Custom10";
                            break;
                    }
                }
                // Selects defaults whose ColumnName appears nowhere in the loaded list, matching
                // on ColumnName rather than UniqueName. Where is lazy, so each check runs as the
                // loop below reaches that item. Adding to columns during the loop is allowed
                // because the loop enumerates the separate default list, not columns.
                var defaults = DefaultColumns().Where(d => columns.All(i => i.ColumnName != d.ColumnName));
                foreach (var d in defaults)
                {
                    // Count is read before Add, so each appended column goes after everything
                    // already present. Example: a file with 27 columns lacking Temperature and
                    // Initial key gives Temperature DisplayIndex 27 and Initial key 28.
                    d.DisplayIndex = columns.Count;
                    columns.Add(d);
                }
                return columns;
            }
            catch (Exception)
            {
                // Any read or parse failure returns the defaults but leaves the unreadable file on
                // disk; it is replaced only when a later save writes the list.
                return DefaultColumns();
            }
        }

        /// <summary>
        /// Saves the column layout into the settings file
        /// </summary>
        public static void SaveColumns(List<ColumnItem> columns)
        {
            // Serializes the whole list as given and overwrites the file. Exceptions from writing
            // reach the caller; ExecuteSave, the caller in this file, discards them.
            var json = JsonSerializer.Serialize(columns);
            File.WriteAllText(TalrofenHelpers.AlbumDetailsViewSettings, json);
        }

        /// <summary>
        /// Resolves a column name to its current width: Fav and Rating are constants, AlbumInfo
        /// comes from HeliumGlobal.Instance, and the rest come from the holder fields that
        /// UpdateColumnWidth sets. An unrecognised name gets 150, the most common default width.
        /// </summary>
        public static double ColumnWidth(string columnName)
        {
            switch (columnName)
            {
                case AlbumInfoColumn:
                    return HeliumGlobal.Instance.AlbumInfoWidth;
                case FavColumn:
                    return 28;
                case ArtistColumn:
                    return AlbumDetailsColumnHolder.Artist;
                case TitleColumn:
                    return AlbumDetailsColumnHolder.Title;
                case GenreColumn:
                    return AlbumDetailsColumnHolder.Genre;
                case DurationColumn:
                    return AlbumDetailsColumnHolder.Duration;
                case RatingColumn:
                    return 86;
                case TrackColumn:
                    return AlbumDetailsColumnHolder.Track;
                case CdColumn:
                    return AlbumDetailsColumnHolder.Cd;
                case BpmColumn:
                    return AlbumDetailsColumnHolder.Bpm;
                case BitrateColumn:
                    return AlbumDetailsColumnHolder.Bitrate;
                case FreqColumn:
                    return AlbumDetailsColumnHolder.Freq;
                case FileTypeColumn:
                    return AlbumDetailsColumnHolder.FileType;
                case PathColumn:
                    return AlbumDetailsColumnHolder.Path;
                case FilenameColumn:
                    return AlbumDetailsColumnHolder.Filename;
                case Custom1Column:
                    return AlbumDetailsColumnHolder.Custom1;
                case Custom2Column:
                    return AlbumDetailsColumnHolder.Custom2;
                case Custom3Column:
                    return AlbumDetailsColumnHolder.Custom3;
                case Custom4Column:
                    return AlbumDetailsColumnHolder.Custom4;
                case Custom5Column:
                    return AlbumDetailsColumnHolder.Custom5;
                case Custom6Column:
                    return AlbumDetailsColumnHolder.Custom6;
                case Custom7Column:
                    return AlbumDetailsColumnHolder.Custom7;
                case Custom8Column:
                    return AlbumDetailsColumnHolder.Custom8;
                case Custom9Column:
                    return AlbumDetailsColumnHolder.Custom9;
                case Custom10Column:
                    return AlbumDetailsColumnHolder.Custom10;
                case MoodColumn:
                    return AlbumDetailsColumnHolder.Mood;
                case PreferenceColumn:
                    return AlbumDetailsColumnHolder.Preference;
                case SituationColumn:
                    return AlbumDetailsColumnHolder.Situation;
                case TemperatureColumn:
                    return AlbumDetailsColumnHolder.Temperature;
                case InitialKeyColumn:
                    return AlbumDetailsColumnHolder.InitialKey;
                default:
                    return 150;
            }
        }

        /// <summary>
        /// Turns a name into a fixed-pixel GridLength for a grid column definition. Fixed-width
        /// columns keep their width even when hidden. Example: a hidden Fav column still yields 28,
        /// while a hidden Mood column yields 0, so it takes no space. AlbumInfoColumn always yields
        /// 0 here, because ColumnVisible returns Collapsed for it.
        /// </summary>
        public static GridLength ColumnWidthInGridLength(string columnName)
        {
            if (FixedWidthColumns.Contains(columnName))
            {
                return new GridLength(ColumnWidth(columnName));
            }
            if (ColumnVisible(columnName) == Visibility.Collapsed)
            {
                return new GridLength(0);
            }
            return new GridLength(ColumnWidth(columnName));
        }
        /// <summary>
        /// Maps false to Collapsed rather than Hidden, so a hidden column gives up its layout
        /// space.
        /// </summary>
        private static Visibility ToVisibility(bool b) => b ? Visibility.Visible : Visibility.Collapsed;
        /// <summary>
        /// Reads each column's visibility flag from the holder. Any name without a case here,
        /// including AlbumInfoColumn and unknown names, is reported as Collapsed.
        /// </summary>
        public static Visibility ColumnVisible(string columnName)
        {
            switch (columnName)
            {
                case FavColumn:
                    return ToVisibility(AlbumDetailsColumnHolder.FavouriteVisible);
                case ArtistColumn:
                    return ToVisibility(AlbumDetailsColumnHolder.ArtistVisible);
                case TitleColumn:
                    return ToVisibility(AlbumDetailsColumnHolder.TitleVisible);
                case GenreColumn:
                    return ToVisibility(AlbumDetailsColumnHolder.GenreVisible);
                case DurationColumn:
                    return ToVisibility(AlbumDetailsColumnHolder.DurationVisible);
                case RatingColumn:
                    return ToVisibility(AlbumDetailsColumnHolder.RatingVisible);
                case TrackColumn:
                    return ToVisibility(AlbumDetailsColumnHolder.TrackVisible);
                case CdColumn:
                    return ToVisibility(AlbumDetailsColumnHolder.CdVisible);
                case BpmColumn:
                    return ToVisibility(AlbumDetailsColumnHolder.BpmVisible);
                case BitrateColumn:
                    return ToVisibility(AlbumDetailsColumnHolder.BitrateVisible);
                case FreqColumn:
                    return ToVisibility(AlbumDetailsColumnHolder.FreqVisible);
                case FileTypeColumn:
                    return ToVisibility(AlbumDetailsColumnHolder.FileTypeVisible);
                case PathColumn:
                    return ToVisibility(AlbumDetailsColumnHolder.PathVisible);
                case FilenameColumn:
                    return ToVisibility(AlbumDetailsColumnHolder.FilenameVisible);
                case Custom1Column:
                    return ToVisibility(AlbumDetailsColumnHolder.Custom1Visible);
                case Custom2Column:
                    return ToVisibility(AlbumDetailsColumnHolder.Custom2Visible);
                case Custom3Column:
                    return ToVisibility(AlbumDetailsColumnHolder.Custom3Visible);
                case Custom4Column:
                    return ToVisibility(AlbumDetailsColumnHolder.Custom4Visible);
                case Custom5Column:
                    return ToVisibility(AlbumDetailsColumnHolder.Custom5Visible);
                case Custom6Column:
                    return ToVisibility(AlbumDetailsColumnHolder.Custom6Visible);
                case Custom7Column:
                    return ToVisibility(AlbumDetailsColumnHolder.Custom7Visible);
                case Custom8Column:
                    return ToVisibility(AlbumDetailsColumnHolder.Custom8Visible);
                case Custom9Column:
                    return ToVisibility(AlbumDetailsColumnHolder.Custom9Visible);
                case Custom10Column:
                    return ToVisibility(AlbumDetailsColumnHolder.Custom10Visible);
                case MoodColumn:
                    return ToVisibility(AlbumDetailsColumnHolder.MoodVisible);
                case PreferenceColumn:
                    return ToVisibility(AlbumDetailsColumnHolder.PreferenceVisible);
                case SituationColumn:
                    return ToVisibility(AlbumDetailsColumnHolder.SituationVisible);
                case TemperatureColumn:
                    return ToVisibility(AlbumDetailsColumnHolder.TemperatureVisible);
                case InitialKeyColumn:
                    return ToVisibility(AlbumDetailsColumnHolder.InitialKeyVisible);
                default:
                    return Visibility.Collapsed;
            }
        }
        /// <summary>
        /// Only stores the width in memory; callers must also call ScheduleSave for it to reach the
        /// settings file. Fav and Rating are rejected first, so their widths stay constant.
        /// AlbumInfoColumn and unknown names reach the default branch and are ignored. The value is
        /// stored without any range check.
        /// </summary>
        public static void UpdateColumnWidth(string columnName, double newWidth)
        {
            if (FixedWidthColumns.Contains(columnName))
            {
                return; //Keep width
            }
            switch (columnName)
            {
                case ArtistColumn:
                    AlbumDetailsColumnHolder.Artist = newWidth;
                    break;
                case TitleColumn:
                    AlbumDetailsColumnHolder.Title = newWidth;
                    break;
                case GenreColumn:
                    AlbumDetailsColumnHolder.Genre = newWidth;
                    break;
                case DurationColumn:
                    AlbumDetailsColumnHolder.Duration = newWidth;
                    break;
                case TrackColumn:
                    AlbumDetailsColumnHolder.Track = newWidth;
                    break;
                case CdColumn:
                    AlbumDetailsColumnHolder.Cd = newWidth;
                    break;
                case BpmColumn:
                    AlbumDetailsColumnHolder.Bpm = newWidth;
                    break;
                case BitrateColumn:
                    AlbumDetailsColumnHolder.Bitrate = newWidth;
                    break;
                case FreqColumn:
                    AlbumDetailsColumnHolder.Freq = newWidth;
                    break;
                case FileTypeColumn:
                    AlbumDetailsColumnHolder.FileType = newWidth;
                    break;
                case PathColumn:
                    AlbumDetailsColumnHolder.Path = newWidth;
                    break;
                case FilenameColumn:
                    AlbumDetailsColumnHolder.Filename = newWidth;
                    break;
                case Custom1Column:
                    AlbumDetailsColumnHolder.Custom1 = newWidth;
                    break;
                case Custom2Column:
                    AlbumDetailsColumnHolder.Custom2 = newWidth;
                    break;
                case Custom3Column:
                    AlbumDetailsColumnHolder.Custom3 = newWidth;
                    break;
                case Custom4Column:
                    AlbumDetailsColumnHolder.Custom4 = newWidth;
                    break;
                case Custom5Column:
                    AlbumDetailsColumnHolder.Custom5 = newWidth;
                    break;
                case Custom6Column:
                    AlbumDetailsColumnHolder.Custom6 = newWidth;
                    break;
                case Custom7Column:
                    AlbumDetailsColumnHolder.Custom7 = newWidth;
                    break;
                case Custom8Column:
                    AlbumDetailsColumnHolder.Custom8 = newWidth;
                    break;
                case Custom9Column:
                    AlbumDetailsColumnHolder.Custom9 = newWidth;
                    break;
                case Custom10Column:
                    AlbumDetailsColumnHolder.Custom10 = newWidth;
                    break;
                case MoodColumn:
                    AlbumDetailsColumnHolder.Mood = newWidth;
                    break;
                case PreferenceColumn:
                    AlbumDetailsColumnHolder.Preference = newWidth;
                    break;
                case SituationColumn:
                    AlbumDetailsColumnHolder.Situation = newWidth;
                    break;
                case TemperatureColumn:
                    AlbumDetailsColumnHolder.Temperature = newWidth;
                    break;
                case InitialKeyColumn:
                    AlbumDetailsColumnHolder.InitialKey = newWidth;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Non-null only while a debounced save is pending; ExecuteSave sets it back to null before
        /// writing.
        /// </summary>
        private static Timer? _saveDebounceTimer;
        /// <summary>
        /// Serializes creating, restarting and disposing the timer between UI callers and the
        /// timer's own callback thread.
        /// </summary>
        private static readonly object _saveLock = new();

        /// <summary>
        /// Debounces saves: the first call starts a one-shot 500 ms timer, and each further call
        /// before it fires pushes the deadline back by 500 ms. Timeout.Infinite as the period means
        /// it fires once. Example: calls at 0, 200 and 400 ms give a single save at about 900 ms.
        /// </summary>
        public static void ScheduleSave()
        {
            lock (_saveLock)
            {
                if (_saveDebounceTimer == null)
                {
                    _saveDebounceTimer = new Timer(ExecuteSave, null, 500, Timeout.Infinite);
                }
                else
                {
                    _saveDebounceTimer.Change(500, Timeout.Infinite);
                }
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread as the timer callback, not on the UI thread.
        /// </summary>
        private static void ExecuteSave(object? state)
        {
            // Clears the timer under the lock before writing, so a ScheduleSave arriving during
            // the write starts a new timer instead of changing this disposed one.
            lock (_saveLock)
            {
                _saveDebounceTimer?.Dispose();
                _saveDebounceTimer = null;
            }

            try
            {
                // Starts from the layout on disk (or defaults) rather than a list held in memory,
                // so only widths are refreshed. Visibility, order and display index stay as
                // LoadColumns returns them.
                var containerColumns = LoadColumns();
                foreach (var c in containerColumns)
                {
                    var width = ColumnWidth(c.ColumnName);
                    // Fixed-width columns keep the width stored in the list, matching
                    // UpdateColumnWidth's refusal to change them.
                    if (!FixedWidthColumns.Contains(c.ColumnName))
                    {
                        c.Width = width;
                    }
                }
                // Writes the merged list, which also adds any defaults that LoadColumns appended.
                // If the file was unreadable, the written list is the defaults with current
                // widths.
                SaveColumns(containerColumns);
            }
            catch { }
        }
    }
}
