/*
 * Fetches album information asynchronously from a disc id string; the result may be null.
 */
using BrateRix.Abstractions.Entities;

namespace Helium.App.Features.ReRipper;

public interface IReRipperDownloader
{
    Task<PluginAlbumInformation?> DownloadMusicBrainzData(string musicBrainzDiscId);
}
