using System.Collections.Generic;
using System.Linq;
using Helium.Abstractions.Interfaces.WordReplacerCapitalizer;
using Helium.Abstractions.Models;
using Helium.App.Models;
using Helium.App.Models.Helpers;
using Newtonsoft.Json;

namespace Helium.App.Helpers;

/// <summary>
/// The word replacer's and capitalizer's settings (014 WordReplacer, Capitalizer, CustomCapitalization and the
/// options pages). The word replacements are kept in the program's wordreplacer.json (TalrofenHelpers.WordReplacerFile);
/// the word delimiters and the custom capitalization list in HeliumGlobal (CapitalizerDelimiters,
/// CapitalizerCustomWordList), where the Splitter's capitalizer reads them too.
/// </summary>
public class WordReplacerCapitalizerSettings : IWordReplacerCapitalizerSettings
{
    public WordReplacerCapitalizerSettings()
    {
        ReloadData();
    }

    public List<WordReplacement> WordReplacements { get; set; }

    public char[] Delimiters { get; set; }

    public List<string> CustomCapitalizationList { get; set; }

    /// <summary>
    /// A missing wordreplacer.json means no replacements.
    /// </summary>
    public void ReloadData()
    {
        var file = TalrofenHelpers.WordReplacerFile;
        WordReplacements = (File.Exists(file) ? JsonConvert.DeserializeObject<List<WordReplacement>>(File.ReadAllText(file)) : null)
            ?? new List<WordReplacement>();

        var settings = HeliumGlobal.Instance;
        Delimiters = (settings.CapitalizerDelimiters ?? string.Empty).ToCharArray();
        CustomCapitalizationList = settings.CapitalizerCustomWordList?.ToList() ?? new List<string>();
    }

    /// <summary>
    /// Writes wordreplacer.json, then hands the delimiters and the custom list to HeliumGlobal and saves it.
    /// </summary>
    public void SaveData()
    {
        File.WriteAllText(TalrofenHelpers.WordReplacerFile, JsonConvert.SerializeObject(WordReplacements ?? new List<WordReplacement>(), Formatting.Indented));

        var settings = HeliumGlobal.Instance;
        settings.CapitalizerDelimiters = new string(Delimiters ?? []);
        settings.CapitalizerCustomWordList = CustomCapitalizationList?.ToList() ?? new List<string>();
        HeliumGlobal.SaveSettings();
    }
}
