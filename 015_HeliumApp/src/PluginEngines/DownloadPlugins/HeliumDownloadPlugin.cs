using BrateRix.Abstractions.Entities;
using BrateRix.Abstractions.Entities.Enums;
using BrateRix.Abstractions.Interfaces;
using BrateRix.Helpers;
using BrateRix.Types;
using Helium.Abstractions.Interfaces;
using Helium.App.PluginEngines.DownloadPlugins.Interfaces;

namespace Helium.App.PluginEngines.DownloadPlugins
{
    /// <summary>
    /// A download plug-in as the desktop program lists it (HeliumDownloadPluginLoader makes one per valid plug-in
    /// file): the engine's HeliumPlugin (009), which loads the plug-in's types from its file for each call, plus the
    /// calls that pass extra data, the album lookup by external id, and the user's preferred/disabled choices.
    /// </summary>
    public class HeliumDownloadPlugin : HeliumPlugin, IHeliumDownloadPlugin
    {
        private readonly IImLog _logger;

        public HeliumDownloadPlugin(IImLog logger)
        {
            _logger = logger;
        }

        public bool PreferredForArtistInformation { get; set; }
        public bool PreferredForArtistPicture { get; set; }
        public bool PreferredForAlbumPicture { get; set; }
        public bool PreferredForTrackinfo { get; set; }
        public bool PreferredForLabelInformation { get; set; }
        public bool PreferredForLabelPicture { get; set; }
        public bool PreferredForLyrics { get; set; }
        public bool Disabled { get; set; }

        public async Task DownloadAlbumPicture(PluginAlbum album, CancellationToken ct, Action<PluginImage> updateAction, string extraData)
        {
            try
            {
                var plugin = LoaderHelper.GetPluginInstance<IAlbumPicture>(Filename);
                if (plugin != null)
                    await plugin.GetAlbumPicture(album, ct, updateAction, extraData ?? string.Empty);
            }
            catch (Exception ex)
            {
                _logger.Warning($"{PluginName}: album picture failed: {ex.Message}");
            }
        }

        public async Task DownloadTrackinfo(string artist, string title, string extraDataJson, CancellationToken ct, ITrackCallback updateCallback)
        {
            var plugin = LoaderHelper.GetPluginInstance<ITrackInformationPlugin>(Filename);
            if (plugin != null)
                await plugin.GetTrackInformationSearch(title, artist, extraDataJson ?? string.Empty, 0, updateCallback);
        }

        public async Task<PluginAlbumInformation> DownloadAlbumInformation(string id, PluginExternalIds idType, CancellationToken ct)
        {
            ct.ThrowIfCancellationRequested();
            var plugin = LoaderHelper.GetPluginInstance<ITrackInformationPlugin>(Filename);
            return plugin == null ? null : await plugin.GetAlbumInformation(id, idType, ct);
        }
    }
}
