/*
 * Returns the list of download plugins that the loader accepts as valid.
 */
using System.Collections.Generic;
using Helium.Abstractions.Interfaces;

namespace Helium.App.PluginEngines.DownloadPlugins.Interfaces;

public interface IHeliumDownloadPluginLoader
{
    List<IHeliumDownloadPlugin> GetAllValidPlugins();
}
