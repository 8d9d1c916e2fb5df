/*
 * Gives the host a view over its loaded plug-ins: a list of all of them, one list per capability,
 * and downloads that run across them. Artist, label and single album-picture lookups take a
 * selectedPlugins string list and no cancellation token. DownloadAlbumPicture returns one string,
 * while the WithAllPlugins variants take a token and maxCount and return a sequence of strings.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using BrateRix.Abstractions.Entities;

namespace BrateRix.Abstractions.Interfaces
{
    public interface IPluginEngine
    {
        List<IHeliumPlugin> AvailablePlugins { get; }

        Task<PluginArtist> DownloadArtistInformation(PluginArtist artist, List<string> selectedPlugins);

        Task<string> DownloadAlbumPicture(PluginAlbum album, List<string> selectedPlugins);

        List<IHeliumPlugin> AllArtistPicturePlugins { get; }

        List<IHeliumPlugin> AllAlbumPicturePlugins { get; }

        List<IHeliumPlugin> AllTrackInfoPlugins { get; }
        
        List<IHeliumPlugin> AllLabelPicturePlugins { get; }

        List<IHeliumPlugin> AllLyricsPlugins { get; }

        Task<IEnumerable<string>> DownloadAlbumPictureWithAllPlugins(PluginAlbum album, CancellationToken ct, int maxCount);

        Task<IEnumerable<string>> DownloadArtistPictureWithAllPlugins(PluginArtist artist, CancellationToken ct, int maxCount);

        Task<PluginLabelInformation> DownloadLabelInformation(PluginLabelInformation label, List<string> selectedPlugins);

        void ReloadPlugins();
    }
}
