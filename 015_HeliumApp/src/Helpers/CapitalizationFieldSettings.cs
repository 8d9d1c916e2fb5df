using System.Collections.Generic;
using Helium.Abstractions.Types;
using Helium.App.Models.Helpers;
using Newtonsoft.Json;

namespace Helium.App.Helpers;

/// <summary>
/// The capitalization each tag field gets when the capitalizer runs, by the field's tag-editor key ("TE_ARTIST").
/// Kept in the program's capitalization.json (TalrofenHelpers.CapitalizationFile); a field with no entry gets Word.
/// </summary>
public class CapitalizationFieldSettings : IFileSettingsAware
{
    private static CapitalizationFieldSettings _instance;

    public static CapitalizationFieldSettings Instance =>
        _instance ??= new SettingsProvider(TalrofenHelpers.AppRootFolder)
            .LoadSettings<CapitalizationFieldSettings>(Path.GetFileName(TalrofenHelpers.CapitalizationFile));

    public Dictionary<string, CapitalizationType> Fields { get; set; } = new();

    [JsonIgnore]
    public string SettingsFilename { get; set; }

    public CapitalizationType GetCapitalizationType(string tag)
    {
        return tag != null && Fields.TryGetValue(tag.ToUpperInvariant(), out var type) ? type : CapitalizationType.Word;
    }
}
