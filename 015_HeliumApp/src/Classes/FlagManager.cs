/*
 * Maps flag image file names such as "de.png" to country names and turns artist, label or country
 * names into full paths of flag files. Init must run before any lookup. It loads the map from the
 * JSON file at TalrofenHelpers.FlagsFile, or builds it from the png files in the application's
 * flags folder and saves it when that file is missing. Init also fetches the artist and label
 * caches that the lookups read. Every lookup scans all entries and returns null when nothing
 * matches.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Models;
using Helium.App.Models.Helpers;
using Helium.App.Dal.Interfaces;

namespace Helium.App.Classes;

public static class FlagManager
{
    /// <summary>
    /// Null until Init runs, and replaced as a whole by Init and by each reload.
    /// </summary>
    private static Dictionary<string, List<string>> InternalLookup { get; set; }
    private static IHeliumArtistCache _artistCache;
    private static IHeliumLabelCache _labelCache;
    public static Dictionary<string, List<string>> Lookup => InternalLookup;

    /// <summary>
    /// Returns an empty map if the folder is missing. Files whose name RegionInfo rejects are
    /// skipped. For example "de.png" becomes key "de.png" with the values "Germany" and
    /// "Deutschland".
    /// </summary>
    private static Dictionary<string, List<string>> BuildCountryDictionary(string iconsDirectory)
    {
        if (!Directory.Exists(iconsDirectory))
        {
            return new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
        }

        return Directory.EnumerateFiles(iconsDirectory, "*.png")
            .Select(path => Path.GetFileNameWithoutExtension(path))
            .Select(code =>
            {
                try
                {
                    return new RegionInfo(code);
                }
                catch (ArgumentException)
                {
                    return null;
                }
            })
            .Where(r => r != null)
            .OrderBy(r => r.TwoLetterISORegionName)
            .ToDictionary(
                r => r.TwoLetterISORegionName.ToLowerInvariant() + ".png",
                r => new List<string> { r.EnglishName, r.NativeName },
                StringComparer.OrdinalIgnoreCase);
    }

    public static void Init()
    {
        // When the file is missing, the freshly built map is kept in memory and saved without
        // reading it back.
        if (!File.Exists(TalrofenHelpers.FlagsFile))
        {
            var iconsDirectory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "flags");

            InternalLookup = BuildCountryDictionary(iconsDirectory);
            SaveFlagDefinition(InternalLookup, false);
        }
        else
        {
            InternalReloadData();
        }

        // Rebuilds from the folder when the loaded or built map is empty; this rebuilt map is not
        // saved.
        if (InternalLookup.Keys.Count == 0)
        {
            var iconsDirectory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "flags");
            InternalLookup = BuildCountryDictionary(iconsDirectory);
        }

        // Needed by LookupFlagByArtist and LookupFlagByLabel.
        _artistCache = ServiceLocator.Instance.ArtistCache;
        _labelCache = ServiceLocator.Instance.LabelCache;
    }

    public static void SaveFlagDefinition(Dictionary<string, List<string>> data,
        bool reloadData)
    {
        var jsonString = JsonSerializer.Serialize(data);
        try
        {
            // A failed write is only logged. With reloadData set, the map is then read back from
            // whatever the file holds.
            File.WriteAllText(TalrofenHelpers.FlagsFile, jsonString);
        }
        catch (Exception exception)
        {
            ServiceLocator.Instance.Log.Warning("Cannot create flags: " + exception.Message);
        }

        if (reloadData)
        {
            InternalReloadData();
        }
    }

    private static void InternalReloadData()
    {
        // Any read or parse exception reaches the caller.
        var jsonString = File.ReadAllText(TalrofenHelpers.FlagsFile);
        var jsonDict =
            JsonSerializer.Deserialize<Dictionary<string, List<string>>>(jsonString);
        InternalLookup = jsonDict;
    }

    public static string LookupFlagByArtist(int artistId, string artistName)
    {
        // An id of -1 selects a search by name in the current culture, ignoring case. An id that
        // is not found returns null without trying the name.
        var artist = artistId != -1
            ? _artistCache.GetById(artistId)
            : _artistCache.Data.Values.FirstOrDefault(x =>
                x.ArtistName.Equals(artistName, StringComparison.CurrentCultureIgnoreCase));

        if (artist == null)
        {
            return null;
        }

        var flagName = FindKeyForValue(InternalLookup, artist.Country);
        return !string.IsNullOrEmpty(flagName) ? GetFilename(flagName) : null;
    }

    public static string LookupFlagByLabel(int labelId, string labelName)
    {
        var label = labelId != -1
            ? _labelCache.GetById(labelId)
            : null;

        // The name is tried both when the id is -1 and when the id lookup returns null.
        label ??= _labelCache.Data.Values.FirstOrDefault(x =>
            x.LabelName.Equals(labelName, StringComparison.CurrentCultureIgnoreCase));

        if (label == null)
        {
            return null;
        }
        
        var flagName = FindKeyForValue(InternalLookup, label.Country);
        return !string.IsNullOrEmpty(flagName) ? GetFilename(flagName) : null;
    }

    public static string LookupFlagByCountry(string country)
    {
        var flagName = FindKeyForValue(InternalLookup, country);
        return !string.IsNullOrEmpty(flagName) ? GetFilename(flagName) : null;
    }
    
    private static string FindKeyForValue(Dictionary<string, List<string>> lookup, string input)
    {
        // The first entry with any name equal to the input, ignoring case, wins. With no match the
        // default pair gives a null Key, which the callers test for. For example "germany" gives
        // "de.png".
        return lookup.FirstOrDefault(kv => kv.Value.Any(v => string.Equals(v, input, StringComparison.OrdinalIgnoreCase))).Key;
    }

    private static string GetFilename(string flag)
    {
        // The path is built without checking that the file exists.
        return Path.Combine(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "flags"), flag);
    }
}
