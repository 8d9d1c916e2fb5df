/*
 * Scans the configured plugins folder and all its subfolders for DLL files, keeps those the loader
 * helper accepts as plugins, and wraps each one in a HeliumDownloadPlugin that holds its file
 * path, name, version and capability flags. Each file is handled in its own try block, so an
 * exception from one file is logged as a warning and the scan moves on to the next file. If the
 * folder does not exist, the result is an empty list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Helium.Abstractions.Interfaces;
using Helium.App.PluginEngines.DownloadPlugins.Interfaces;
using Helium.App.PluginEngines.Helpers;
using BrateRix.Abstractions.Interfaces;
using BrateRix.Helpers;
using IPluginEngineSettings = Helium.Abstractions.Interfaces.IPluginEngineSettings;

namespace Helium.App.PluginEngines.DownloadPlugins
{
    public class HeliumDownloadPluginLoader : IHeliumDownloadPluginLoader
    {
        private readonly IPluginEngineSettings _settings;
        private readonly IImLog _logger;

        public HeliumDownloadPluginLoader(IPluginEngineSettings settings, IImLog logger)
        {
            _settings = settings;
            _logger = logger;
        }

        /// <summary>
        /// Builds a new list on every call and caches nothing, so each call searches the disk again
        /// and asks LoaderHelper for a fresh instance of each file.
        /// </summary>
        public List<IHeliumDownloadPlugin> GetAllValidPlugins()
        {
            List<IHeliumDownloadPlugin> retVal = new List<IHeliumDownloadPlugin>();
            if (!Directory.Exists(_settings.PluginsPath))
            {
                return retVal;
            }
            // With AllDirectories, a DLL in any nested subfolder is tried too, including files
            // that IsValidPlugin then rejects.
            string[] files = Directory.GetFiles(_settings.PluginsPath, "*.dll", SearchOption.AllDirectories);
            foreach (var s in files)
            {
                try
                {
                    if (LoaderHelper.IsValidPlugin(s))
                    {
                        // The instance is used only to read Name and Version. A null result skips
                        // the file without logging a warning.
                        IPlugin plugin = LoaderHelper.GetPluginInstance<IPlugin>(s);
                        if (plugin == null)
                        {
                            continue;
                        }
                        // The loader's own logger is passed to every wrapper it builds.
                        HeliumDownloadPlugin pl = new HeliumDownloadPlugin(_logger)
                        {
                            Filename = s,
                            PluginName = plugin.Name,
                            Version = plugin.Version
                        };
                        // Each capability is checked by file path. A flag that is not set here
                        // keeps the wrapper's default value.
                        if (LoaderHelper.SupportsConfiguration(s))
                        {
                            pl.SupportsConfig = true;
                        }
                        if (LoaderHelper.SupportsArtistInformation(s))
                        {
                            pl.SupportsArtistInformation = true;
                        }
                        if (LoaderHelper.SupportsArtistPicture(s))
                        {
                            pl.SupportsArtistPicture = true;
                        }
                        if (LoaderHelper.SupportsAlbumPicture(s))
                        {
                            pl.SupportsAlbumPicture = true;
                        }
                        if (LoaderHelper.SupportsTrackinfo(s))
                        {
                            pl.SupportsTrackinfo = true;
                        }
                        if (LoaderHelper.SupportsLabelInformation(s))
                        {
                            pl.SupportsLabelInformation = true;
                        }
                        if (LoaderHelper.SupportsLabelPicture(s))
                        {
                            pl.SupportsLabelPicture = true;
                        }
                        if (LoaderHelper.SupportsLyrics(s))
                        {
                            pl.SupportsLyrics = true;
                        }
                        retVal.Add(pl);
                    }
                }
                catch (Exception e)
                {
                    // Only the exception message is logged, not the stack trace, and the file is
                    // left out of the result.
                    _logger.Warning($"Tried to load an invalid plugin: {s}. Error message was: {e.Message}");
                }
            }
            return retVal;
        }
    }
}
