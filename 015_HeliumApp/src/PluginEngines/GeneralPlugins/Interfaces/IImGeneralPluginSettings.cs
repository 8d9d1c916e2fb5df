/*
 * Exposes a single read-only path for general plugins.
 */
namespace Helium.App.PluginEngines.GeneralPlugins.Interfaces;

public interface IImGeneralPluginSettings
{
    string PluginsPath { get; }

}
