/*
 * Scans the plug-ins folder for DLLs, records each valid one as a HeliumPlugin descriptor with
 * capability flags, and routes download requests to those descriptors. A descriptor keeps only
 * file name, name, version and flags, and every download goes back through HeliumPlugin, which
 * creates a fresh plug-in instance from the file. AvailablePlugins is the shared state: loading
 * clears and refills that same list, and the All* properties filter it into new lists on each
 * read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using BrateRix.Abstractions.Entities;
using BrateRix.Abstractions.Interfaces;
using BrateRix.Helpers;
using BrateRix.Types;

namespace BrateRix
{
    public class PluginEngine : IPluginEngine
    {
        #region Variables

        private readonly IPluginEngineSettings _settings;

        #endregion


        #region Properties

        /// <summary>
        /// The list object itself never changes; reloading empties and refills it in place, so
        /// references held elsewhere see the reloaded contents.
        /// </summary>
        public List<IHeliumPlugin> AvailablePlugins { get; } = new List<IHeliumPlugin>();

        /// <summary>
        /// Each read builds a new filtered list, so a list already being iterated is unaffected by
        /// a later reload.
        /// </summary>
        public List<IHeliumPlugin> AllArtistPicturePlugins => AvailablePlugins.Where(x => x.SupportsArtistPicture).ToList();
        public List<IHeliumPlugin> AllLabelPicturePlugins => AvailablePlugins.Where(x => x.SupportsLabelPicture).ToList();
        public List<IHeliumPlugin> AllAlbumPicturePlugins => AvailablePlugins.Where(x => x.SupportsAlbumPicture).ToList();
        public List<IHeliumPlugin> AllTrackInfoPlugins => AvailablePlugins.Where(x => x.SupportsTrackinfo).ToList();

        public List<IHeliumPlugin> AllLyricsPlugins => AvailablePlugins.Where(x => x.SupportsLyrics).ToList();


        #endregion

        #region Constructors

        /// <summary>
        /// Plug-ins load during construction. A missing or unreadable PluginsPath throws from here.
        /// The plug-ins read their temp and settings folders from PluginPathHelper, so the host's
        /// folders are set there first; a host may set other folders after construction.
        /// </summary>
        public PluginEngine(IPluginEngineSettings settings)
        {
            _settings = settings;
            BrateRix.Abstractions.Helpers.PluginPathHelper.TempPath = PluginConstants.TempPath;
            BrateRix.Abstractions.Helpers.PluginPathHelper.SettingsPath = PluginConstants.SettingsPath;
            LoadAvailablePlugins();

        }

        #endregion

        #region Methods

        public void ReloadPlugins()
        {
            LoadAvailablePlugins();
        }


        /// <summary>
        /// ReflectionTypeLoadException, InvalidCastException and BadImageFormatException, the last
        /// for a file that is not a .NET assembly, skip a file quietly. Any other load failure ends
        /// the whole scan, and the plug-ins found before it stay listed.
        /// </summary>
        private void LoadAvailablePlugins()
        {
            // Clearing first means a DLL removed from the folder drops out on reload instead of
            // lingering from an earlier scan.
            AvailablePlugins.Clear();
            var pluginFiles = Directory.GetFiles(_settings.PluginsPath, "*.dll");
            foreach (var f in pluginFiles)
            {
                try
                {
                    var filename = Path.GetFileName(f);
                    // The comparison is exact and case-sensitive on the file name alone, so the
                    // engine's own assembly is skipped only under exactly that name.
                    if (string.Equals(filename, "BrateRix.dll")) continue;
                    if (LoaderHelper.IsValidPlugin(f))
                    {
                        // This instance is used only to read Name and Version and is then dropped;
                        // later calls create their own instances.
                        var plugin = LoaderHelper.GetPluginInstance<IPlugin>(f);
                        var newPlugin = new HeliumPlugin
                        {
                            Filename = f,
                            PluginName = plugin.Name,
                            Version = plugin.Version
                        };
                        // Each check reloads the assembly and scans its types again, and a flag is
                        // set when any concrete class implements that interface, not necessarily
                        // the class that implements IPlugin.
                        if (LoaderHelper.SupportsConfiguration(f))
                            newPlugin.SupportsConfig = true;
                        if (LoaderHelper.SupportsArtistInformation(f))
                            newPlugin.SupportsArtistInformation = true;
                        if (LoaderHelper.SupportsArtistPicture(f))
                            newPlugin.SupportsArtistPicture = true;
                        if (LoaderHelper.SupportsAlbumPicture(f))
                            newPlugin.SupportsAlbumPicture = true;
                        if (LoaderHelper.SupportsTrackinfo(f))
                            newPlugin.SupportsTrackinfo = true;
                        if (LoaderHelper.SupportsLabelInformation(f))
                            newPlugin.SupportsLabelInformation = true;
                        if (LoaderHelper.SupportsLabelPicture(f))
                            newPlugin.SupportsLabelPicture = true;
                        if (LoaderHelper.SupportsLyrics(f))
                            newPlugin.SupportsLyrics = true;
                        AvailablePlugins.Add(newPlugin);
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

        /// <summary>
        /// Selected names are tried in order against PluginName, case-sensitively; the first name
        /// that matches a loaded plug-in decides the result, even when that plug-in returns null,
        /// and later names are not tried.
        /// </summary>
        public async Task<PluginArtist> DownloadArtistInformation(PluginArtist artist, List<string> selectedPlugins)
        {
            foreach (var name in selectedPlugins)
            {
                var plugin = AvailablePlugins.FirstOrDefault(x => x.PluginName.Equals(name));
                if (plugin != null)
                {
                    // A default CancellationToken is never cancelled, so this call cannot be
                    // stopped from here.
                    return await plugin.DownloadArtistInformation(artist, new CancellationToken());
                }
            }
            return null;
        }

        public async Task<string> DownloadAlbumPicture(PluginAlbum album, List<string> selectedPlugins)
        {
            foreach (var name in selectedPlugins)
            {
                var plugin = AvailablePlugins.FirstOrDefault(x => x.PluginName.Equals(name));
                if (plugin != null)
                {
                    var foundPicture = string.Empty;
                    // When the plug-in reports several images, foundPicture keeps the last file
                    // name; an empty string fails File.Exists, so a plug-in that reports nothing
                    // passes on to the next selected name.
                    await plugin.DownloadAlbumPicture(album, new CancellationToken(), image =>
                    {
                        foundPicture = image.Filename;
                    });
                    if (File.Exists(foundPicture)) return foundPicture;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Walks every plug-in flagged for album pictures in list order, collecting each reported
        /// file that exists on disk.
        /// </summary>
        public async Task<IEnumerable<string>> DownloadAlbumPictureWithAllPlugins(PluginAlbum album, CancellationToken ct, int maxCount)
        {
            try
            {
                var res = new List<string>();
                foreach (var plugin in AllAlbumPicturePlugins)
                {
                    await plugin.DownloadAlbumPicture(album, ct, (image) =>
                    {
                        if (File.Exists(image.Filename))
                        {
                            res.Add(image.Filename);
                        }

                    });
                    // One plug-in, matched case-insensitively by its fixed name, is followed by a
                    // half-second pause; the pause uses ct, so cancelling during it throws.
                    if (plugin.PluginName.Equals("Discogs plug-in", StringComparison.InvariantCultureIgnoreCase))
                    {
                        await Task.Delay(500, ct);
                    }
                    // The limit is checked only after a whole plug-in has finished, and only once
                    // the count exceeds maxCount: with maxCount 3, two plug-ins adding 2 each give
                    // 4 results.
                    if(res.Count > maxCount) break;
                }
                return res;
            }
            catch
            {
                // Any exception, cancellation included, discards the images already gathered and
                // returns an empty list.
                return new List<string>();
            }
        }

        /// <summary>
        /// Same walk as the album version but without a catch, so cancellation during the pause
        /// reaches the caller instead of giving an empty list.
        /// </summary>
        public async Task<IEnumerable<string>> DownloadArtistPictureWithAllPlugins(PluginArtist artist, CancellationToken ct, int maxCount)
        {
            var res = new List<string>();
            foreach (var plugin in AllArtistPicturePlugins)
            {
                await plugin.DownloadArtistPicture(artist, ct, (image) =>
                {
                    if (File.Exists(image.Filename))
                    {
                        res.Add(image.Filename);
                    }
                });
                if (plugin.PluginName.Equals("Discogs plug-in", StringComparison.InvariantCultureIgnoreCase))
                {
                    await Task.Delay(500, ct);
                }
                if (res.Count > maxCount) break;
            }
            return res;
        }


        public async Task<PluginLabelInformation> DownloadLabelInformation(PluginLabelInformation label, List<string> selectedPlugins)
        {
            foreach (var name in selectedPlugins)
            {
                var plugin = AvailablePlugins.FirstOrDefault(x => x.PluginName.Equals(name));
                if (plugin != null)
                {
                    return await plugin.DownloadLabelInformation(label, new CancellationToken());
                }
            }
            return null;
        }

        #endregion
    }
}
