/*
 * Keeps the track grid's column layouts in JSON files, one per tracklist type. Each file is seeded
 * from a default copy under the common app data folder when it is missing or unreadable, applied
 * to a RadGridView, and written back from the grid. LoadColumns relies on ActiveColumnFile and
 * CopyDefaultColumnFile to find or restore the file before applying it. The helpers also fill each
 * track's InPlaylists text from the local playlist cache, relabel custom columns from global
 * settings, and tell which column names hold integers.
 */
using Helium.App.Classes;
using Helium.App.Dal;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Models;
using Helium.App.Models.Helpers;
using Helium.App.Models.Types;
using Helium.SharedResources;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Data;

namespace Helium.App.UserControls.Views;

public static class TracksPageHelper
{
    public static void UpdateColumnNames(RadGridView radGridView)
    {
        foreach (var column in radGridView.Columns)
        {
            // Columns are matched by UniqueName. Custom1 to Custom10 take the user-configured
            // names, and every other column keeps the header it already has.
            column.Header = column.UniqueName switch
            {
                "Custom1" => HeliumGlobal.Instance.CustomFieldName1,
                "Custom2" => HeliumGlobal.Instance.CustomFieldName2,
                "Custom3" => HeliumGlobal.Instance.CustomFieldName3,
                "Custom4" => HeliumGlobal.Instance.CustomFieldName4,
                "Custom5" => HeliumGlobal.Instance.CustomFieldName5,
                "Custom6" => HeliumGlobal.Instance.CustomFieldName6,
                "Custom7" => HeliumGlobal.Instance.CustomFieldName7,
                "Custom8" => HeliumGlobal.Instance.CustomFieldName8,
                "Custom9" => HeliumGlobal.Instance.CustomFieldName9,
                "Custom10" => HeliumGlobal.Instance.CustomFieldName10,
                _ => column.Header
            };
        }
    }

    /// <summary>
    /// MyComputer and AlbumDetails each get their own file. Every other type, Playlist included,
    /// shares the tracks columns file.
    /// </summary>
    public static string ActiveColumnFile(TracklistType tracklistType)
    {
        return tracklistType switch
        {
            TracklistType.MyComputer => TalrofenHelpers.MyComputerColumnsFile,
            TracklistType.AlbumDetails => TalrofenHelpers.AlbumDetailsColumnsFile,
            _ => TalrofenHelpers.TracksColumnsFile
        };
    }
    
    public static void CopyDefaultColumnFile(TracklistType tracklistType)
    {
        // Each default path follows the same type mapping as ActiveColumnFile, so a default always
        // lands in the file that type loads from.
        var defaultColumnFile = tracklistType switch
        {
            TracklistType.MyComputer => Path.Combine(CommonFolderHelpers.GetCommonAppDataFolder(),"DefaultColumns\\mycomputercolumns.json"),
            TracklistType.AlbumDetails => Path.Combine(CommonFolderHelpers.GetCommonAppDataFolder(),"DefaultColumns\\adcolumns3.json"),
            _ => Path.Combine(CommonFolderHelpers.GetCommonAppDataFolder(),"DefaultColumns\\trackscolumns.json"),
        };

        var activeColumnFile = ActiveColumnFile(tracklistType);
        // If the default is missing, nothing is copied and the active file is left untouched.
        if (File.Exists(defaultColumnFile))
        {
            try
            {
                // Overwrite is on, so an unreadable active file gets replaced. A failed copy is
                // only logged, so callers must check for the file themselves.
                File.Copy(defaultColumnFile, activeColumnFile, true);
            }
            catch(Exception ex)
            {
                ServiceLocator.Instance.Log.Warning($"Error copying default column file for {tracklistType}. Ex: {ex.Message}");
            }
        }
    }

    public static string LoadColumns(TracklistType tracklistType, RadGridView radGridView)
    {
        if (!File.Exists(ActiveColumnFile(tracklistType)))
        {
            //File doesn't exist, meaning we have to copy our default file
            CopyDefaultColumnFile(tracklistType);
            // When neither the active nor the default file exists, an empty string tells the
            // caller that no layout was applied.
            if(!File.Exists(ActiveColumnFile(tracklistType)))
            {
                //Default file also doesn't exist, no columns to load
                return string.Empty;
            }
        }

        //File exists
        var json = File.ReadAllText(ActiveColumnFile(tracklistType));
        try
        {
            var deserialized = JsonSerializer.Deserialize<List<ColumnItem>>(json);

            //Create missing column for playlist page
            if(tracklistType == TracklistType.Playlist)
            {
                var indexColumn = deserialized.FirstOrDefault(x => x.UniqueName == "IndexColumn");
                if(indexColumn == null)
                {
                    // The index column is added hidden and at the end. With 12 stored columns it
                    // gets DisplayIndex 12, after the existing indexes 0 to 11.
                    var newIndexColumn = new ColumnItem()
                    {
                        Visible = false,
                        DisplayName = TranslationHelper.GetString("Index", StringCasing.Normal),
                        DisplayIndex = deserialized.Count,
                        UniqueName = "Index",
                        Width = 100,
                        ColumnName = "IndexColumn",
                    };
                    deserialized.Add(newIndexColumn);
                }
            }
            ColumnHelpers.SetColumns(deserialized, radGridView, true, true);
            // On success this returns the path of the file that was applied to the grid.
            return ActiveColumnFile(tracklistType);
        }
        catch(Exception ex)
        {
            //Deserialization failed, use the default (hopefully)
            ServiceLocator.Instance.Log.Warning($"Error loading columns for {tracklistType}. Ex: {ex.Message}");
            // After a failure the default overwrites the active file, but it is not applied to the
            // grid in this call. The returned path points to the restored file.
            CopyDefaultColumnFile(tracklistType);
            return ActiveColumnFile(tracklistType);
        }
    }

    public static void SaveColumns(TracklistType tracklistType, RadGridView radGridView)
    {
        var columns = ColumnHelpers.GetColumns(radGridView, true);
        ColumnHelpers.ReindexColumns(columns);
        var json = JsonSerializer.Serialize(columns);
        // This has no error handling, so any IO exception reaches the caller, and the previous
        // file content is replaced wholesale.
        File.WriteAllText(ActiveColumnFile(tracklistType), json);
    }

    public static async Task PopulatePlaylistsAsync(IEnumerable<HeliumTrack> tracks)
    {
        // When this global setting is on, the whole calculation is skipped and tracks keep their
        // current InPlaylists values.
        if(HeliumGlobal.Instance.SkipCalculateInPlaylists)
        {
            return;
        }

        if(tracks == null || !tracks.Any())
        {
            return;
        }

        // The cache load is awaited first so that TrackToPlaylists is filled before it is read. A
        // null map means there is nothing to fill.
        await LocalPlaylistCache.Playlists();
        var trackToPlaylists = LocalPlaylistCache.TrackToPlaylists;
        if (trackToPlaylists == null)
        {
            return;
        }

        foreach (var track in tracks)
        {
            // The lookup uses DetailId. Names Rock and Chill become "Rock,Chill", and tracks with
            // no entry keep their existing value.
            if (trackToPlaylists.TryGetValue(track.DetailId, out var names))
            {
                track.InPlaylists = string.Join(",", names);
            }
        }
    }
    
    /// <summary>
    /// Matching is exact and case-sensitive against a fixed set of 14 column names.
    /// </summary>
    public static bool IsIntColumn(string colName)
    {
        return colName == "CurrentTrack" || colName == "Bitrate" || colName == "RelYear" || colName == "RecYear" ||
               colName == "Length" || colName == "Bpm" ||
               colName == "PlayCounter" || colName == "CurrentCd" || colName == "TotalCds" || colName == "OrgYear" ||
               colName == "Pics" || colName == "Quality" || colName == "Popularity" || colName == "BitsPerSample";
    }
}

/// <summary>
/// A plain settable bag of quick-filter values, where Query and Genre may be null.
/// </summary>
public class TrackQuickFilterHolder
{
    public bool IsFavourite { get; set; }
    public double Rating { get; set; }
    public string? Query { get; set; }
    public string? Genre { get; set; }
}
