using System.IO;
using Helium.App.Features.TagToFilename.Interfaces;
using Helium.App.Models.Helpers;
using Newtonsoft.Json;

namespace Helium.App.Features.TagToFilename.Settings;

/// <summary>
/// The rename templates and mode, kept in tagtofilename.json (TalrofenHelpers.TagToFilenameFile); none saved yet
/// gives empty settings.
/// </summary>
public class TagToFilenameSettingsProvider : ITagToFilenameSettingsProvider
{
    public TagToFilenameSettingsProvider()
    {
        var file = TalrofenHelpers.TagToFilenameFile;
        Settings = File.Exists(file)
            ? JsonConvert.DeserializeObject<TagToFilenameSettingsV2>(File.ReadAllText(file)) ?? new TagToFilenameSettingsV2()
            : new TagToFilenameSettingsV2();
    }

    public TagToFilenameSettingsV2 Settings { get; set; }

    public void Save()
    {
        File.WriteAllText(TalrofenHelpers.TagToFilenameFile, JsonConvert.SerializeObject(Settings, Formatting.Indented));
    }
}
