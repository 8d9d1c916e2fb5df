/*
 * Stands for one plug-in DLL and forwards each request to a plug-in instance created from Filename
 * at call time, so no instance or plug-in state outlives a call. PluginEngine fills the properties
 * while scanning, and the methods read only Filename. Failures are handled per method: artist
 * information, artist and album pictures and lyrics swallow them, while track, label and
 * configuration calls let loading or plug-in exceptions reach the caller.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using BrateRix.Abstractions.Entities;
using BrateRix.Abstractions.Interfaces;
using BrateRix.Helpers;

namespace BrateRix.Types
{
    public class HeliumPlugin : IHeliumPlugin
    {

        public async Task<PluginArtist> DownloadArtistInformation(PluginArtist artist, CancellationToken ct)
        {

            // Loading runs outside the try, so assembly or cast failures propagate, and only a
            // failure inside GetArtistData becomes null.
            var plugin = LoaderHelper.GetPluginInstance<IArtistPlugin>(Filename);
            if (plugin != null)
            {
                try
                {
                    return await plugin.GetArtistData(artist, ct);
                }
                catch
                {
                    return null;
                }
            }
            return null;
        }




        public async Task DownloadArtistPicture(PluginArtist artist, CancellationToken ct, Action<PluginImage> updateAction)
        {
            // Loading and the plug-in call both sit inside the catch-all, so any failure,
            // cancellation included, ends quietly with whatever updateAction had already received.
            try
            {
                var plugin = LoaderHelper.GetPluginInstance<IArtistPicture>(Filename);
                if (plugin != null)
                {
                    await plugin.GetArtistPicture(artist, ct, updateAction);
                }
            }
            catch
            {
            }
        }

        public async Task DownloadAlbumPicture(PluginAlbum album, CancellationToken ct, Action<PluginImage> updateAction)
        {
            try
            {
                var plugin = LoaderHelper.GetPluginInstance<IAlbumPicture>(Filename);
                if (plugin != null)
                {
                    await plugin.GetAlbumPicture(album, ct, updateAction, string.Empty);
                }
            }
            catch
            {
            }
        }

        public async Task DownloadTrackinfo(string artist, string title, CancellationToken ct, ITrackCallback updateCallback)
        {

            var plugin = LoaderHelper.GetPluginInstance<ITrackInformationPlugin>(Filename);
            if (plugin != null)
            {
                // Title is passed before artist, followed by an empty string and 0; ct is not
                // handed on, and results arrive only through updateCallback.
                await plugin.GetTrackInformationSearch(title, artist, string.Empty, 0, updateCallback);
            }

        }

        public async Task<PluginAlbumInformation> DownloadTrackResult(string id, string data, CancellationToken ct)
        {
            // Cancellation is checked once, before the assembly is loaded; after that only the
            // plug-in can honour ct.
            ct.ThrowIfCancellationRequested();
            var plugin = LoaderHelper.GetPluginInstance<ITrackInformationPlugin>(Filename);
            if (plugin != null)
            {
                return await plugin.GetTrackInformationResult(id, data, ct);
            }
            return null;
        }

        public void ConfigurePlugin()
        {
            var plugin = LoaderHelper.GetPluginInstance<IPluginConfig>(Filename);
            // A file with no IPluginConfig class yields null, and the call is then skipped.
            plugin?.ConfigurePlugin();
        }

        public async Task<PluginLabelInformation> DownloadLabelInformation(PluginLabelInformation label, CancellationToken ct)
        {
            var plugin = LoaderHelper.GetPluginInstance<ILabelPlugin>(Filename);
            if (plugin != null)
            {
                return await plugin.GetLabelData(label, ct);
            }
            return null;
        }

        public async Task DownloadLabelPicture(PluginLabelInformation label, CancellationToken ct, Action<PluginImage> updateAction)
        {
            // No catch here, unlike the picture methods above, so failures reach the caller.
            var plugin = LoaderHelper.GetPluginInstance<ILabelPicture>(Filename);
            if (plugin != null)
            {
                await plugin.GetLabelPicture(label, ct, updateAction);
            }
        }

        public async Task DownloadLyrics(PluginLyricsInput input, CancellationToken ct, Action<PluginLyricsResult> updateAction)
        {
            try
            {
                var plugin = LoaderHelper.GetPluginInstance<ILyrics>(Filename);
                if (plugin != null)
                {
                    await plugin.GetLyrics(input, ct, updateAction);
                }
            }
            catch
            {
            }
        }

        #region Properties

        /// <summary>
        /// Taken from the plug-in's Name during the scan; the engine selects plug-ins by comparing
        /// this string.
        /// </summary>
        public string PluginName { get; set; }
        public string Version { get; set; }
        public string Filename { get; set; }
        /// <summary>
        /// These flags record which interfaces some concrete class in the file implements; the
        /// methods here do not consult them before loading.
        /// </summary>
        public bool SupportsArtistInformation { get; set; }
        public bool SupportsArtistPicture { get; set; }
        public bool SupportsAlbumPicture { get; set; }
        public bool SupportsConfig { get; set; }
        public bool SupportsTrackinfo { get; set; }
        public bool SupportsLabelInformation { get; set; }
        public bool SupportsLabelPicture { get; set; }
        public bool SupportsLyrics { get; set; }

        #endregion
    }
}
