using System.Collections.Generic;
using Helium.App.Features.TagToFilename.Models;

namespace Helium.App.Features.TagToFilename.Settings;

/// <summary>
/// The rename settings with named templates (TagToFilenameSettings keeps plain template strings).
/// </summary>
public class TagToFilenameSettingsV2
{
    public List<TagToFilenameTemplate> Templates { get; set; } = new();
    public RenameMode RenameMode { get; set; }
}
