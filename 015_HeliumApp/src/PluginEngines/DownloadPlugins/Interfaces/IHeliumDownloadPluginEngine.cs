/*
 * Engine over all loaded download plugins. It lists them overall and by capability, and runs
 * artist information, album picture and label information downloads against caller-selected plugin
 * names. It can also gather pictures from every plugin. The selected-plugin calls take no
 * CancellationToken, while the all-plugin picture calls do. ReloadPlugins refreshes the plugin
 * list.
 */
using BrateRix.Abstractions.Entities;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Helium.App.PluginEngines.DownloadPlugins.Interfaces;

public interface IHeliumDownloadPluginEngine
{
    List<IHeliumDownloadPlugin> AvailablePlugins { get; }
    Task<PluginArtist> DownloadArtistInformation(PluginArtist artist, List<string> selectedPlugins);
    Task<string> DownloadAlbumPicture(PluginAlbum album, List<string> selectedPlugins, string extraData);
    List<IHeliumDownloadPlugin> AllArtistPicturePlugins { get; }
    List<IHeliumDownloadPlugin> AllAlbumPicturePlugins { get; }
    List<IHeliumDownloadPlugin> AllTrackInfoPlugins { get; }
    List<IHeliumDownloadPlugin> AllLabelPicturePlugins { get; }
    List<IHeliumDownloadPlugin> AllLabelInfoPlugins { get; }
    List<IHeliumDownloadPlugin> AllLyricsPlugins { get; }
    /// <summary>
    /// maxCount bounds the result; the album variant also passes an extraData string.
    /// </summary>
    Task<IEnumerable<string>> DownloadAlbumPictureWithAllPlugins(PluginAlbum album, System.Threading.CancellationToken ct, int maxCount, string extraData);
    Task<IEnumerable<string>> DownloadArtistPictureWithAllPlugins(PluginArtist artist, System.Threading.CancellationToken ct, int maxCount);
    Task<PluginLabelInformation> DownloadLabelInformation(PluginLabelInformation label, List<string> selectedPlugins);
    void ReloadPlugins();
}
