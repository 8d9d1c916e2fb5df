/*
 * Exposes one read-only setting, PluginsPath, as a string.
 */
namespace BrateRix.Abstractions.Interfaces
{
    public interface IPluginEngineSettings
    {
        string PluginsPath { get; }
    }
}
