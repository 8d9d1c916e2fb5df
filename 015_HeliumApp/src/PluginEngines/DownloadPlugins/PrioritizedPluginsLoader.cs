/*
 * Merges the plug-ins found by the download plug-in loader with the choices stored in a JSON file.
 * GetPrioritizedPlugins reads the file, copies the stored flags onto plug-ins whose names match
 * exactly, and sorts the plug-ins by their place in the file. SavePrioritizedPlugins writes the
 * list back, and its order becomes the new priority. The file is the only state the two calls
 * share.
 */
using System.Collections.Generic;
using System.Linq;
using Helium.App.Models.Helpers;
using Helium.App.PluginEngines.DownloadPlugins.Interfaces;
using Newtonsoft.Json;

namespace Helium.App.PluginEngines.DownloadPlugins
{
    /// <summary>
    /// The download plug-ins the loader finds, in the order the options' plug-ins page saved them and with the choices
    /// made there (preferred for each kind of download, disabled), kept in downloadplugins.json in the program's folder.
    /// Plug-ins the file does not name follow the named ones, in the order the loader found them.
    /// </summary>
    public class PrioritizedPluginsLoader : IPrioritizedPluginsLoader
    {
        private readonly IHeliumDownloadPluginLoader _loader;

        public PrioritizedPluginsLoader(IHeliumDownloadPluginLoader loader)
        {
            _loader = loader;
        }

        /// <summary>
        /// Rebuilt on each access and always the same path under the program's root folder.
        /// </summary>
        private static string PluginsFile => Path.Combine(TalrofenHelpers.AppRootFolder, "downloadplugins.json");

        public List<IHeliumDownloadPlugin> GetPrioritizedPlugins()
        {
            // A missing file and a file holding JSON null both give an empty list, so every
            // plug-in keeps the flags the loader gave it; malformed JSON makes Newtonsoft throw.
            List<PluginChoice> saved = (File.Exists(PluginsFile) ? JsonConvert.DeserializeObject<List<PluginChoice>>(File.ReadAllText(PluginsFile)) : null)
                ?? new List<PluginChoice>();

            List<IHeliumDownloadPlugin> plugins = _loader.GetAllValidPlugins();
            foreach (IHeliumDownloadPlugin plugin in plugins)
            {
                // If the file names a plug-in twice, the first entry is used here and also in the
                // ordering below.
                PluginChoice choice = saved.FirstOrDefault(x => x.PluginName == plugin.PluginName);
                if (choice == null)
                    continue;

                plugin.PreferredForArtistInformation = choice.PreferredForArtistInformation;
                plugin.PreferredForArtistPicture = choice.PreferredForArtistPicture;
                plugin.PreferredForAlbumPicture = choice.PreferredForAlbumPicture;
                plugin.PreferredForTrackinfo = choice.PreferredForTrackinfo;
                plugin.PreferredForLabelInformation = choice.PreferredForLabelInformation;
                plugin.PreferredForLabelPicture = choice.PreferredForLabelPicture;
                plugin.PreferredForLyrics = choice.PreferredForLyrics;
                plugin.Disabled = choice.Disabled;
            }

            // FindIndex gives each plug-in's position in the file, and -1 becomes int.MaxValue so
            // unnamed plug-ins sort last; because OrderBy is stable, they keep the loader's order.
            // Example: file [B, A] and loader [A, C, B] give the keys A=1, C=max and B=0, so the
            // result is B, A, C. Entries for plug-ins the loader no longer finds are ignored.
            return plugins
                .OrderBy(p => saved.FindIndex(x => x.PluginName == p.PluginName) is var i && i >= 0 ? i : int.MaxValue)
                .ToList();
        }

        public void SavePrioritizedPlugins(List<IHeliumDownloadPlugin> plugins)
        {
            List<PluginChoice> choices = plugins.Select(p => new PluginChoice
            {
                PluginName = p.PluginName,
                PreferredForArtistInformation = p.PreferredForArtistInformation,
                PreferredForArtistPicture = p.PreferredForArtistPicture,
                PreferredForAlbumPicture = p.PreferredForAlbumPicture,
                PreferredForTrackinfo = p.PreferredForTrackinfo,
                PreferredForLabelInformation = p.PreferredForLabelInformation,
                PreferredForLabelPicture = p.PreferredForLabelPicture,
                PreferredForLyrics = p.PreferredForLyrics,
                Disabled = p.Disabled
            }).ToList();

            // Overwrites the whole file, so plug-ins left out of the list lose their saved choices
            // and move behind the saved ones on the next load.
            File.WriteAllText(PluginsFile, JsonConvert.SerializeObject(choices, Formatting.Indented));
        }

        /// <summary>One plug-in's line in downloadplugins.json.</summary>
        private class PluginChoice
        {
            public string PluginName { get; set; }
            public bool PreferredForArtistInformation { get; set; }
            public bool PreferredForArtistPicture { get; set; }
            public bool PreferredForAlbumPicture { get; set; }
            public bool PreferredForTrackinfo { get; set; }
            public bool PreferredForLabelInformation { get; set; }
            public bool PreferredForLabelPicture { get; set; }
            public bool PreferredForLyrics { get; set; }
            public bool Disabled { get; set; }
        }
    }
}
