using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Windows.Media;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Events;
using Helium.App.Models.Helpers;
using Helium.App.Models.Types;
using Telerik.Windows.Controls;
using GridViewColumn = Telerik.Windows.Controls.GridViewColumn;
using ZalreLia.Abstractions.Types;

namespace Helium.App.Helpers
{
    /// <summary>The track list's jobs on a file list or a grid (TracksVm's release-type and export commands).</summary>
    public static partial class GeneralAppHelpers
    {
        /// <summary>
        /// Writes the release type into the files' tags and the library, as SetRating does for a rating; each album
        /// touched is announced so the views show the new type.
        /// </summary>
        public static async Task SetReleaseType(ReleaseTypes releaseType, IMFileList fileList)
        {
            if (fileList == null || fileList.FileList.Count == 0) return;
            var trackViewBusiness = ServiceLocator.Instance.TrackViewBusiness;
            var audioFile = AudioFileFactory.GetInstance(false);
            var albumIds = new HashSet<int>();

            foreach (var item in fileList.FileList)
            {
                var track = trackViewBusiness.FromCacheById(item.DatabaseId);
                if (track != null)
                {
                    track.ReleaseType = releaseType;
                    albumIds.Add(track.AlbumId);
                }

                if (!File.Exists(item.Filename)) continue;
                audioFile.LoadFile(item.Filename, false);
                audioFile.CopyActiveTagTypeToId3V2();
                audioFile.SetReleaseType(releaseType);
                audioFile.SaveId3V2CacheAsFile(item.TempFilename, true);
                if (audioFile.Id3V1Tag.Exists)
                {
                    audioFile.SaveId3V1CacheAsFile(item.TempFilenameId3v1, true);
                }
                item.IsChanged = true;
            }

            await GeneralToolHelpers.UpdateTagsInDatabase(fileList, false, null, false);
            foreach (var albumId in albumIds)
            {
                await ServiceLocator.Instance.EventAggregator.PublishAsync(new ReleaseTypeChangedEvent
                {
                    AlbumId = albumId,
                    NewReleaseType = releaseType
                });
            }
        }

        /// <summary>
        /// Saves the grid's visible columns and rows, as shown, to a semicolon-separated file that Excel opens.
        /// </summary>
        public static void ExportToExcel(RadGridView gridView)
        {
            if (gridView == null) return;
            if (!GeneralToolHelpers.SaveFileDialogNew(out var destFile, "", "", "Excel (CSV) files|*.csv", ".csv")) return;

            var columns = gridView.Columns.Cast<GridViewColumn>().Where(c => c.IsVisible && !string.IsNullOrEmpty(c.UniqueName))
                .OrderBy(c => c.DisplayIndex).ToList();
            var sb = new StringBuilder();
            sb.AppendLine(string.Join(";", columns.Select(c => Quote(c.Header?.ToString() ?? c.UniqueName))));
            foreach (var item in gridView.Items)
            {
                var type = item.GetType();
                sb.AppendLine(string.Join(";", columns.Select(c => Quote(type.GetProperty((c as GridViewBoundColumnBase)?.GetDataMemberName() ?? c.UniqueName)?.GetValue(item)?.ToString()))));
            }
            File.WriteAllText(destFile, sb.ToString(), Encoding.UTF8);
        }

        /// <summary>
        /// Sizes each visible column to its widest text (header or a track's value, as GetColumnData gives it), then
        /// has the caller save the layout.
        /// </summary>
        public static void AutoSizeColumns(RadGridView gridView, Action saveColumns, ObservableCollection<HeliumTrack> tracks)
        {
            if (gridView == null) return;
            var typeface = new Typeface(gridView.FontFamily, gridView.FontStyle, gridView.FontWeight, gridView.FontStretch);
            foreach (var column in gridView.Columns.Cast<GridViewColumn>().Where(c => c.IsVisible && !string.IsNullOrEmpty(c.UniqueName)))
            {
                var width = MeasureString(column.Header?.ToString(), typeface, gridView.FontSize).Width;
                var values = tracks == null ? null : GetColumnData(column.UniqueName.ToLowerInvariant(), tracks, column);
                if (values != null)
                {
                    foreach (var value in values.Where(v => !string.IsNullOrEmpty(v)).Distinct())
                    {
                        width = Math.Max(width, MeasureString(value, typeface, gridView.FontSize).Width);
                    }
                }
                column.Width = new DataGridLength(Math.Ceiling(width) + 16);
            }
            saveColumns?.Invoke();
        }

        /// <summary>
        /// Gives each menu item the translated text of its name (a "Prefix_Key" name is looked up as "Key"); the
        /// prefix, when given, is stripped first. Items whose name has no text keep their header.
        /// </summary>
        public static void TranslateContextMenu(this RadContextMenu menu, string prefix = null)
        {
            if (menu == null) return;
            TranslateMenuItems(menu.Items, prefix);
        }

        private static void TranslateMenuItems(ItemCollection items, string prefix)
        {
            foreach (var item in items.OfType<RadMenuItem>())
            {
                var key = item.Name ?? string.Empty;
                if (!string.IsNullOrEmpty(prefix) && key.StartsWith(prefix, StringComparison.Ordinal)) key = key[prefix.Length..];
                if (key.Contains('_')) key = key[(key.LastIndexOf('_') + 1)..];
                // A key that no dictionary holds comes back marked "zzz" (GetString) or "!zzz" (the provider); such items keep their header.
                var text = string.IsNullOrEmpty(key) ? null : TranslationHelper.GetString(key);
                if (!string.IsNullOrEmpty(text) && !text.TrimStart('!').StartsWith("zzz", StringComparison.Ordinal)) item.Header = text;
                TranslateMenuItems(item.Items, prefix);
            }
        }

        private static string Quote(string value) => "\"" + (value ?? string.Empty).Replace("\"", "\"\"") + "\"";
    }
}
