/*
 * Contract that exposes a settable TagToFilenameSettingsV2 object and a parameterless Save call.
 */
using Helium.App.Features.TagToFilename.Settings;

namespace Helium.App.Features.TagToFilename.Interfaces;

public interface ITagToFilenameSettingsProvider
{
    TagToFilenameSettingsV2 Settings { get; set; }
    void Save();
}
