/*
 * Exposes one read-only setting, the PluginsPath string.
 */
namespace Helium.Abstractions.Interfaces
{
    public interface IPluginEngineSettings
    {
        #region Properties

        string PluginsPath { get; }

        #endregion
    }
}
