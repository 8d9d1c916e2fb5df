/*
 * Saves a track grid's column layout as a JSON list of ColumnItem and restores it later.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Models.Types;
using Telerik.Windows.Controls;

namespace Helium.App.Classes;

public static class TrackListControlHelpers
{
    public static void SaveColumns(RadGridView grid, string activeColumnFile)
    {
        List<ColumnItem> activeColumns = ColumnHelpers.GetColumns(grid, false);
        string? json = JsonSerializer.Serialize(activeColumns);

        File.WriteAllText(activeColumnFile, json);
    }
    
    public static void LoadColumns(RadGridView grid, string activeColumnFile)
    {
        // With no saved file the grid keeps its current columns.
        if (!File.Exists(activeColumnFile)) return;
        
        try
        {
            string json = File.ReadAllText(activeColumnFile);
            List<ColumnItem>? loaded = JsonSerializer.Deserialize<List<ColumnItem>>(json);

            ColumnHelpers.SetColumnsTracklist(loaded, grid, true);
        }
        catch (Exception ex)
        {
            // A read, parse or apply failure logs a warning and deletes the file, so the next load
            // returns early instead of failing again.
            ServiceLocator.Instance.Log.Warning($"Unable to load columns: {ex.Message}");
            File.Delete(activeColumnFile);
        }
    }
}
