using Streamer.Launcher.Model;

namespace Streamer.Launcher.Interfaces
{
    /// <summary>
    /// Reads the Streamer service's configuration file into the launcher's editable model.
    /// </summary>
    public interface ISettingsHelper
    {
        ConfigurationModel GetConfiguration();
    }
}
