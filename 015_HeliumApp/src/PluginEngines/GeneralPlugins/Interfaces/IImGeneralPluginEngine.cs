/*
 * Lists the available general plugins and can reload them.
 */
using System.Collections.Generic;

namespace Helium.App.PluginEngines.GeneralPlugins.Interfaces;

public interface IImGeneralPluginEngine
{
    List<IBrariRelGeneralPlugin> AvailablePlugins { get; }
    void ReloadPlugins();
}
