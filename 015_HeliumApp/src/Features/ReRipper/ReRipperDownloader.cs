/*
 * Fetches album information for a MusicBrainz disc id. It passes the work to the first track-info
 * plugin whose name is exactly "MusicBrainz plugin", and returns null when no such plugin is
 * loaded.
 */
using System.Threading;
using System.Linq;
using Helium.App.PluginEngines.DownloadPlugins.Interfaces;
using BrateRix.Abstractions.Entities;
using BrateRix.Abstractions.Entities.Enums;

namespace Helium.App.Features.ReRipper
{
    public class ReRipperDownloader : IReRipperDownloader
    {
        private readonly IHeliumDownloadPluginEngine _heliumDownloadPluginEngine;

        public ReRipperDownloader(IHeliumDownloadPluginEngine heliumDownloadPluginEngine)
        {
            _heliumDownloadPluginEngine = heliumDownloadPluginEngine;
        }

        public async Task<PluginAlbumInformation?> DownloadMusicBrainzData(string musicBrainzDiscId)
        {
            var plugin = _heliumDownloadPluginEngine.AllTrackInfoPlugins.FirstOrDefault(plugin => plugin.PluginName == "MusicBrainz plugin");

            if (plugin != null)
            {
                // CancellationToken.None means the caller has no way to cancel this download.
                return await plugin.DownloadAlbumInformation(musicBrainzDiscId, PluginExternalIds.MusicBrainzDiscId, CancellationToken.None);
            }

            return null;
        }
    }
}
