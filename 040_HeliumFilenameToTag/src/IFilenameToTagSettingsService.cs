/*
 * Declares a service contract that loads, saves and exposes one StringToTagSettings object.
 */
namespace Helium.FilenameToTag;

public interface IFilenameToTagSettingsService
{
    void LoadSettings();
    void SaveSettings();
    StringToTagSettings Settings { get; }
}
