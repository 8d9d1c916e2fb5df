/*
 * Reads the plugins as a prioritised list and saves a reordered list back.
 */
using System.Collections.Generic;

namespace Helium.App.PluginEngines.DownloadPlugins.Interfaces;

public interface IPrioritizedPluginsLoader
{
    List<IHeliumDownloadPlugin> GetPrioritizedPlugins();
    void SavePrioritizedPlugins(List<IHeliumDownloadPlugin> plugins);
}
