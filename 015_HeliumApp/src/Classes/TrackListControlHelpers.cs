/*
 * Keeps a tracklist grid's column layout in a JSON file of ColumnItem records and fits it to a
 * view mode. ColumnsNotSupported names the columns each mode hides; ConvertColumns uses that list
 * to rewrite a saved file, and RemoveUnsupportedColumns uses it to strip columns from a live
 * RadGridView. SaveColumns writes the grid's current columns to the file, and LoadColumns applies
 * a saved file back to the grid. ConvertColumns and LoadColumns both return early when the file is
 * absent, and both log a warning and delete the file when reading or processing it throws.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;

using Telerik.Windows.Controls;


using System.Text.Json;
using Helium.App.Models.Types;

using Helium.App.Helpers;
using Helium.App.UserControls;
using Helium.App.Infrastructure.Bootstrapper;

namespace Helium.App.Classes;

public static class TrackListControlHelpers
{
    /// <summary>
    /// Returns a fresh list on every call, which matters because RemoveUnsupportedColumns empties
    /// the list it receives; callers compare these names case-sensitively with unique names.
    /// </summary>
    private static List<string> ColumnsNotSupported(TracklistViewMode viewMode)
    {
        switch (viewMode)
        {
            // TagEditor and FilenameToTag hide the same four columns.
            case TracklistViewMode.TagEditor:
                return
                [
                    "IsSelectedColumn",
                        "StartOffsetColumn",
                        "EndOffsetColumn",
                        "TrackLengthColumn"
                ];
            case TracklistViewMode.Splitter:
                return
                [
                    "DurationColumn",
                        "AlbumGainColumn",
                        "TrackGainColumn",
                        "FilenameColumn",
                        "Template"
                ];
            case TracklistViewMode.Subtracks:
                return
                [
                    "IsSelectedColumn",
                        "Album",
                        "Copyright",
                        "Grouping",
                        "Produced",
                        "Studio",
                        "EncodedBy",
                        "SoftwareSettings",
                        "CatalogNumber",
                        "IsrcColumn",
                        "AlbumSubtitle",
                        "InitialKey",
                        "PartOfSeries",
                        "Media",
                        "AlbumArtistSortOrder",
                        "OrgYear",
                        "OrgArtist",
                        "OrgTitle",
                        "OrgLyricist",
                        "OrgFilename",
                        "AlbumVersion",
                        "Comment",
                        "FileOwner",
                        "AlbumArtist",
                        "Label",
                        "CurrentTrack",
                        "TotalTracks",
                        "ReleaseType",
                        "Quality",
                        "InvolvedPeoples",
                        "Mcl",
                        "Comments",
                        "Pictures",
                        "Biography",
                        "ArtistUrl",
                        "AudioFileUrl",
                        "BuyCdUrl",
                        "LabelUrl",
                        "RadioUrl",
                        "Txxx",
                        "AlbumGainColumn",
                        "TrackGainColumn",
                        "FilenameColumn",
                        "AlbumSortOrder",
                        "Template"
                ];
            case TracklistViewMode.Download:
                return
                [
                    "TrackLengthColumn",
                        "IsSelectedColumn",
                        "StartOffsetColumn",
                        "EndOffsetColumn",
                        "Txxx",
                        "Rating",
                        "BandOrchColumn",
                        "Conductor",
                        "EncodedBy",
                        "SoftwareSettings",
                        "InitialKey",
                        "Preference",
                        "Tempo",
                        "ArtistSortOrder",
                        "AlbumSortOrder",
                        "AlbumArtistSortOrder",
                        "OrgYear",
                        "OrgArtist",
                        "OrgTitle",
                        "OrgLyricist",
                        "OrgFilename",
                        "FileOwner",
                        "ReleaseType",
                        "Popularity",
                        "Quality",
                        "Mcl",
                        "Comments",
                        "Pictures",
                        "Biography",
                        "ArtistUrl",
                        "AudioFileUrl",
                        "BuyCdUrl",
                        "LabelUrl",
                        "RadioUrl",
                        "AlbumGainColumn",
                        "TrackGainColumn",
                        "FilenameColumn",
                        "Template"
                ];
            case TracklistViewMode.CdRipper:
                return
                [
                    "DurationColumn",
                        "StartOffsetColumn",
                        "EndOffsetColumn",
                        "TrackLengthColumn",
                        "AlbumGainColumn",
                        "TrackGainColumn",
                        "FilenameColumn",
                        "Template"
                ];
            case TracklistViewMode.FilenameToTag:
                return
                [
                    "IsSelectedColumn",
                        "StartOffsetColumn",
                        "EndOffsetColumn",
                        "TrackLengthColumn"
                ];
            // Any other mode hides nothing, so ConvertColumns keeps every saved column and
            // RemoveUnsupportedColumns returns at once.
            default:
                return new List<string>();
        }
    }

    /// <summary>
    /// Appends a column only when no entry in result already has this exact unique name, so a
    /// second call for one name, or a name kept from the saved file, adds nothing. The new entry is
    /// 100 wide, reuses uniqueName as its column name and takes its caption from the translation
    /// key.
    /// </summary>
    public static void AddMissingColumn(List<ColumnItem> result, string uniqueName, string displayNameKey, int index, bool visible = false)
    {
        if (result.FirstOrDefault(x => x.UniqueName.Equals(uniqueName)) == null)
        {
            result.Add(new ColumnItem
            {
                Visible = visible,
                DisplayName = TranslationHelper.GetString(displayNameKey, StringCasing.Normal),
                DisplayIndex = index,
                UniqueName = uniqueName,
                Width = 100,
                ColumnName = uniqueName
            });
        }
    }

    public static void ConvertColumns(string activeColumnFile, TracklistViewMode viewMode)
    {
        // No saved file means nothing to convert, and no file is created here.
        if (!File.Exists(activeColumnFile))
        {
            return;
        }

        // The whole body is guarded: malformed JSON, a JSON null that leaves restoredColumns null
        // for the loop, or a write failure all end in the catch, which deletes the file.
        try
        {
            List<string> filterColumns = ColumnsNotSupported(viewMode);
            var json = File.ReadAllText(activeColumnFile);
            List<ColumnItem> restoredColumns = JsonSerializer.Deserialize<List<ColumnItem>>(json);
            List<ColumnItem> result = new List<ColumnItem>();

            // idx counts only kept columns, so survivors get contiguous display indexes in saved
            // order; in TagEditor mode, saved A, IsSelectedColumn, B become A at 0 and B at 1.
            int idx = 0;
            foreach (var c in restoredColumns)
            {
                if (!filterColumns.Contains(c.UniqueName))
                {
                    // Copies name, caption, visibility and width from the saved entry; only
                    // DisplayIndex is replaced by idx.
                    result.Add(
                       new ColumnItem
                       {
                           ColumnName = c.ColumnName,
                           DisplayIndex = idx,
                           DisplayName = c.DisplayName,
                           UniqueName = c.UniqueName,
                           Visible = c.Visible,
                           Width = c.Width
                       });

                    idx++;
                }
            }

            // AggregatedTitle is removed in every view mode; this happens after numbering, so the
            // columns after it keep the indexes already given.
            var aggregatedTitle = result.FirstOrDefault(x => x.UniqueName == "AggregatedTitle");
            if (aggregatedTitle! != null)
            {
                result.Remove(aggregatedTitle);
            }

            // Each added column gets restoredColumns.Count, the count before filtering, so all of
            // them share one index at or past the end; with 20 saved and 3 filtered, kept columns
            // run 0 to 16 and every added one gets 20.
            AddMissingColumn(result, "DurationColumn", "Duration", restoredColumns.Count);
            AddMissingColumn(result, "Comment", "Comment", restoredColumns.Count);
            AddMissingColumn(result, "UserColumn1", "UserColumn1", restoredColumns.Count);
            AddMissingColumn(result, "UserColumn2", "UserColumn2", restoredColumns.Count);
            AddMissingColumn(result, "UserColumn3", "UserColumn3", restoredColumns.Count);
            AddMissingColumn(result, "UserColumn4", "UserColumn4", restoredColumns.Count);
            AddMissingColumn(result, "UserColumn5", "UserColumn5", restoredColumns.Count);
            AddMissingColumn(result, "UserColumn6", "UserColumn6", restoredColumns.Count);
            AddMissingColumn(result, "UserColumn7", "UserColumn7", restoredColumns.Count);
            AddMissingColumn(result, "UserColumn8", "UserColumn8", restoredColumns.Count);
            AddMissingColumn(result, "UserColumn9", "UserColumn9", restoredColumns.Count);
            AddMissingColumn(result, "UserColumn10", "UserColumn10", restoredColumns.Count);
            // Template, CdSubtitle and Temperature are added visible; the ones above are added
            // hidden.
            AddMissingColumn(result, "Template", "Template", restoredColumns.Count, visible: true);
            AddMissingColumn(result, "CdSubtitle", "CdSubtitle", restoredColumns.Count, visible: true);
            AddMissingColumn(result, "Temperature", "Temperature", restoredColumns.Count, visible: true);

            // The file is overwritten with the converted list, so a later LoadColumns reads this
            // result.
            var stringContent = JsonSerializer.Serialize(result);
            File.WriteAllText(activeColumnFile, stringContent);
        }
        catch (Exception ex)
        {
            // Deleting the file after a failure means the next load finds nothing and leaves the
            // grid's columns as they are.
            ServiceLocator.Instance.Log.Warning("Unable to convert columns: " + ex.Message);
            File.Delete(activeColumnFile);
        }
    }

    /// <summary>
    /// Overwrites the file with the grid's current columns as returned by ColumnHelpers.GetColumns;
    /// there is no catch, so a serialization or file error reaches the caller.
    /// </summary>
    public static void SaveColumns(RadGridView grid, string activeColumnFile)
    {
        var columnList = ColumnHelpers.GetColumns(grid, false);
        var stringContent = JsonSerializer.Serialize(columnList);

        File.WriteAllText(activeColumnFile, stringContent);
    }

    /// <summary>
    /// Applies a saved layout (visibility, order, width). A file that cannot be read or applied is
    /// deleted, so the next start uses the grid's own columns.
    /// </summary>
    public static void LoadColumns(RadGridView grid, string activeColumnFile)
    {
        // An absent file is not an error and logs nothing.
        if (!File.Exists(activeColumnFile))
        {
            return;
        }

        try
        {
            var json = File.ReadAllText(activeColumnFile);
            List<ColumnItem> restoredColumns = JsonSerializer.Deserialize<List<ColumnItem>>(json);
            // The deserialized list goes straight to ColumnHelpers.SetColumnsTracklist, and
            // anything that call throws is caught below.
            ColumnHelpers.SetColumnsTracklist(restoredColumns, grid);
        }
        catch (Exception ex)
        {
            ServiceLocator.Instance.Log.Warning("Unable to load columns: " + ex.Message);
            File.Delete(activeColumnFile);
        }
    }

    /// <summary>
    /// Removes from the grid each column whose unique name the view mode does not support; names
    /// absent from the grid are skipped.
    /// </summary>
    public static void RemoveUnsupportedColumns(RadGridView grid, TracklistViewMode viewMode)
    {
        var columnsToRemove = ColumnsNotSupported(viewMode);

        // Each pass looks up the last remaining name and then pops it whether or not it was found,
        // so the loop runs exactly once per name; for TagEditor that is four passes.
        while (columnsToRemove.Count > 0)
        {
            bool columnExists = false;
            string searchingFor = columnsToRemove.Last();
            foreach (var col in grid.Columns)
            {
                if (col.UniqueName.Equals(searchingFor))
                {
                    // Breaking right after Remove stops the foreach before it advances over the
                    // changed collection, and it also means only the first column with that name
                    // is removed.
                    grid.Columns.Remove(col);
                    columnsToRemove.RemoveAt(columnsToRemove.Count - 1);
                    columnExists = true;
                    break;
                }
            }

            if (!columnExists)
            {
                // Popping the name here as well keeps the loop from searching for it forever.
                columnsToRemove.RemoveAt(columnsToRemove.Count - 1);
            }
        }
    }
}
