/*
 * Discovers plugins by rebuilding AvailablePlugins from the .dll files in the configured plugin
 * directory, both on construction and on each ReloadPlugins call. For each file that LoaderHelper
 * reports as holding a concrete plugin class, it creates an instance once to copy its name and
 * author into a GeneralPlugin that also keeps the file path. The plugin is actually started later,
 * through GeneralPlugin.InitializePlugin.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Helium.App.PluginEngines.GeneralPlugins.Interfaces;
using ImGeneralPluginEngine.Abstractions;

namespace ImGeneralPluginEngine
{
    public class ImGeneralPluginEngine : IImGeneralPluginEngine
    {
        /// <summary>
        /// List contains plugins available for use
        /// </summary>
        public List<IBrariRelGeneralPlugin> AvailablePlugins { get; } = new List<IBrariRelGeneralPlugin>();
        private readonly IImGeneralPluginSettings _settings;

        public ImGeneralPluginEngine(IImGeneralPluginSettings settings)
        {
            _settings = settings;
            LoadAvailablePlugins();
        }

        public void ReloadPlugins()
        {
            LoadAvailablePlugins();
        }

        public void PluginClosed(IBrariRelGeneralPlugin plugin)
        {
        }

        /// <summary>
        /// Checks the plugin directory for dlls, then check whether they contain a plugin that we can use
        /// </summary>
        private void LoadAvailablePlugins()
        {
            // Clearing first makes a reload replace the list rather than append to it, and leaves
            // the list empty when the directory does not exist.
            AvailablePlugins.Clear();

            if (!Directory.Exists(_settings.PluginsPath))
                return;

            foreach (var filename in Directory.GetFiles(_settings.PluginsPath, "*.dll"))
            {
                // A file whose load fails with one of the three caught exceptions is skipped and
                // the scan continues; any other exception leaves this method and the constructor
                // or ReloadPlugins call.
                try
                {
                    // Skips the engine's own assembly if it lies in the plugin folder, using an
                    // exact, case-sensitive file-name comparison.
                    if (string.Equals(Path.GetFileName(filename), "ImGeneralPluginEngine.dll"))
                        continue;

                    if (LoaderHelper.IsValidPlugin(filename))
                    {
                        // This instance only supplies Name and Author and is then dropped.
                        var generalPlugin = LoaderHelper.GetPluginInstance<IImGeneralPlugin>(filename);
                        var plugin = new GeneralPlugin();
                        plugin.Filename = filename;
                        plugin.PluginName = generalPlugin.Name;
                        plugin.Author = generalPlugin.Author;
                        AvailablePlugins.Add(plugin);
                    }
                }
                catch (ReflectionTypeLoadException)
                {
                }
                catch (InvalidCastException)
                {
                }
                catch (BadImageFormatException)
                {
                }
            }
        }
    }
}
