using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Interfaces.WordReplacerCapitalizer;
using Helium.Abstractions.Models;

namespace Helium.TagTools.Tests;

/// <summary>
/// The capitalizer settings as the options pages fill them (kept in memory).
/// </summary>
public class WordSettings : IWordReplacerCapitalizerSettings
{
    public List<WordReplacement> WordReplacements { get; set; } = [];
    public char[] Delimiters { get; set; } = [];
    public List<string> CustomCapitalizationList { get; set; } = [];
    public void ReloadData() { }
    public void SaveData() { }
}

/// <summary>
/// Points the file-name-to-tag settings file into the test folder.
/// </summary>
public class FilesProvider(string settingsFile) : IApplicationFilesProvider
{
    public string FilenameToTagSettingsFile { get; } = settingsFile;
}
