/*
 * Reads extract-artist commands and exclude words from a JSON file in the user's local application
 * data folder, and falls back to built-in defaults when the file gives nothing usable. Each public
 * getter calls Load again, so nothing is cached and an edit to the file is seen on the next call;
 * the class only reads the file.
 */
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Models;
using Helium.Abstractions.Helpers;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace Helium.Splitter.Bootstrapper;

/// <summary>
/// JSON-based implementation of IExtractArtistSettings.
/// Stored under %LOCALAPPDATA%\RalnoNia\Helium Splitter\extractArtistSettings.json
/// </summary>
public class JsonExtractArtistSettings : IExtractArtistSettings
{
    private readonly IImLog _log;

    public JsonExtractArtistSettings(IImLog log)
    {
        _log = log;
    }

    private static string SettingsFile => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
        "RalnoNia", "Helium Splitter", "extractArtistSettings.json");

    /// <summary>
    /// A missing file, a read error, malformed JSON or a JSON document that is literally null all
    /// give a fresh defaults object; read and parse errors are logged as a warning, not thrown.
    /// </summary>
    private SettingsData Load()
    {
        try
        {
            if (File.Exists(SettingsFile))
            {
                var json = File.ReadAllText(SettingsFile);
                var data = JsonSerializer.Deserialize<SettingsData>(json);
                if (data != null) return data;
            }
        }
        catch (Exception ex)
        {
            _log.Warning($"Could not read {SettingsFile}: {ex.Message}");
        }

        return new SettingsData
        {
            Commands = DefaultData.ExtractArtistCommands,
            Excludes = DefaultData.ExtractArtistExcludes
        };
    }

    /// <summary>
    /// A file that sets only one of the two keys leaves the other property null, so each list falls
    /// back to its default on its own.
    /// </summary>
    public List<ExtractArtistCommand> LoadExtractArtistsCommandList() =>
        Load().Commands ?? DefaultData.ExtractArtistCommands;

    public List<string> LoadExtractArtistsExcludeList() =>
        Load().Excludes ?? DefaultData.ExtractArtistExcludes;

    private class SettingsData
    {
        public List<ExtractArtistCommand>? Commands { get; set; }
        public List<string>? Excludes { get; set; }
    }
}
