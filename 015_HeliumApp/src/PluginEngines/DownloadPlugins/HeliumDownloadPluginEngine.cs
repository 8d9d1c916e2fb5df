/*
 * Holds the download plug-ins in priority order and routes each download request to them. The
 * constructor sets the shared plug-in folders and fills AvailablePlugins from the loader, and
 * ReloadPlugins can refill it later. Every query goes through Enabled, so a plug-in marked
 * disabled is skipped at once without a reload. Single-result requests use the first enabled
 * plug-in among the given names. The picture-gathering methods walk every enabled plug-in of that
 * kind in list order and keep only the files that exist on disk.
 */
using BrateRix.Abstractions.Entities;
using Helium.App.PluginEngines.DownloadPlugins.Interfaces;

namespace Helium.App.PluginEngines.DownloadPlugins
{
    /// <summary>
    /// The desktop program's download plug-in engine: the plug-ins the loader finds in the plug-ins folder, in the
    /// user's order (those the user disabled left out), asked in the order of the names given, or all of one kind for
    /// pictures. Works as the
    /// engine of 009 (BrateRix.PluginEngine) does for its own plug-in list.
    /// </summary>
    public class HeliumDownloadPluginEngine : IHeliumDownloadPluginEngine
    {
        private readonly IPrioritizedPluginsLoader _loader;

        public HeliumDownloadPluginEngine(IPrioritizedPluginsLoader loader)
        {
            _loader = loader;
            // The plug-ins read their temp and settings folders from PluginPathHelper; the same folders 009's engine sets.
            BrateRix.Abstractions.Helpers.PluginPathHelper.TempPath = BrateRix.Helpers.PluginConstants.TempPath;
            BrateRix.Abstractions.Helpers.PluginPathHelper.SettingsPath = BrateRix.Helpers.PluginConstants.SettingsPath;
            // The paths are set before ReloadPlugins, so they are already in place when the loader
            // builds the plug-in list.
            ReloadPlugins();
        }

        /// <summary>
        /// This list instance lasts as long as the engine; ReloadPlugins clears and refills it in
        /// place, so anyone holding this reference sees the new contents.
        /// </summary>
        public List<IHeliumDownloadPlugin> AvailablePlugins { get; } = new List<IHeliumDownloadPlugin>();

        /// <summary>
        /// Rebuilt on every read, so each All... list below is a fresh copy that reflects the
        /// current Disabled flags, and changing those copies does not change AvailablePlugins.
        /// </summary>
        private List<IHeliumDownloadPlugin> Enabled => AvailablePlugins.Where(x => !x.Disabled).ToList();

        public List<IHeliumDownloadPlugin> AllArtistPicturePlugins => Enabled.Where(x => x.SupportsArtistPicture).ToList();
        public List<IHeliumDownloadPlugin> AllAlbumPicturePlugins => Enabled.Where(x => x.SupportsAlbumPicture).ToList();
        public List<IHeliumDownloadPlugin> AllTrackInfoPlugins => Enabled.Where(x => x.SupportsTrackinfo).ToList();
        public List<IHeliumDownloadPlugin> AllLabelPicturePlugins => Enabled.Where(x => x.SupportsLabelPicture).ToList();
        public List<IHeliumDownloadPlugin> AllLabelInfoPlugins => Enabled.Where(x => x.SupportsLabelInformation).ToList();
        public List<IHeliumDownloadPlugin> AllLyricsPlugins => Enabled.Where(x => x.SupportsLyrics).ToList();

        public void ReloadPlugins()
        {
            AvailablePlugins.Clear();
            AvailablePlugins.AddRange(_loader.GetPrioritizedPlugins());
        }

        /// <summary>
        /// Walks the names in order and returns the first one that exactly matches an enabled
        /// plug-in (case-sensitive), skipping names with no match. For names ["X", "B"], where X is
        /// unknown and B is enabled, B is returned; no match or an empty list gives null.
        /// </summary>
        private IHeliumDownloadPlugin First(List<string> selectedPlugins) =>
            selectedPlugins.Select(name => Enabled.FirstOrDefault(x => x.PluginName.Equals(name))).FirstOrDefault(x => x != null);

        public async Task<PluginArtist> DownloadArtistInformation(PluginArtist artist, List<string> selectedPlugins)
        {
            IHeliumDownloadPlugin plugin = First(selectedPlugins);
            // A null plug-in gives a null result rather than a call on null.
            return plugin == null ? null : await plugin.DownloadArtistInformation(artist, CancellationToken.None);
        }

        public async Task<string> DownloadAlbumPicture(PluginAlbum album, List<string> selectedPlugins, string extraData)
        {
            foreach (string name in selectedPlugins)
            {
                IHeliumDownloadPlugin plugin = Enabled.FirstOrDefault(x => x.PluginName.Equals(name));
                if (plugin == null)
                    continue;

                string found = string.Empty;
                // The result arrives through the callback. If the callback never fires, found
                // stays empty, File.Exists is false and the next name is tried; if it fires more
                // than once, the last file name wins.
                await plugin.DownloadAlbumPicture(album, CancellationToken.None, image => found = image.Filename, extraData);
                if (File.Exists(found))
                    return found;
            }

            // An empty string, not null, means no selected plug-in produced an existing file.
            return string.Empty;
        }

        public async Task<IEnumerable<string>> DownloadAlbumPictureWithAllPlugins(PluginAlbum album, CancellationToken ct, int maxCount, string extraData)
        {
            var res = new List<string>();
            foreach (IHeliumDownloadPlugin plugin in AllAlbumPicturePlugins)
            {
                await plugin.DownloadAlbumPicture(album, ct, image => AddIfFound(res, image), extraData);
                // The count is checked only after each plug-in finishes, so one plug-in may add
                // several files; with maxCount 3, the loop stops once four or more paths have been
                // collected.
                if (res.Count > maxCount)
                    break;
            }

            return res;
        }

        public async Task<IEnumerable<string>> DownloadArtistPictureWithAllPlugins(PluginArtist artist, CancellationToken ct, int maxCount)
        {
            var res = new List<string>();
            foreach (IHeliumDownloadPlugin plugin in AllArtistPicturePlugins)
            {
                await plugin.DownloadArtistPicture(artist, ct, image => AddIfFound(res, image));
                if (res.Count > maxCount)
                    break;
            }

            return res;
        }

        public async Task<PluginLabelInformation> DownloadLabelInformation(PluginLabelInformation label, List<string> selectedPlugins)
        {
            IHeliumDownloadPlugin plugin = First(selectedPlugins);
            return plugin == null ? null : await plugin.DownloadLabelInformation(label, CancellationToken.None);
        }

        /// <summary>
        /// Only paths of files that exist on disk are added, so a plug-in that reports a failed
        /// download adds nothing.
        /// </summary>
        private static void AddIfFound(List<string> res, PluginImage image)
        {
            if (File.Exists(image.Filename))
                res.Add(image.Filename);
        }
    }
}
