/*
 * Two read-only paths for plugins: one for temporary files and one for settings.
 */
namespace Helium.App.PluginEngines.DownloadPlugins.Interfaces;

public interface IPluginBaseSettings
{
    string TempPath { get; }
    string SettingsPath { get; }
}
