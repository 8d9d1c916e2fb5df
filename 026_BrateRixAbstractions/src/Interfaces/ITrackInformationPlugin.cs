using System.Threading;
using System.Threading.Tasks;
using BrateRix.Abstractions.Entities;
using BrateRix.Abstractions.Entities.Enums;

namespace BrateRix.Abstractions.Interfaces
{
    /// <summary>
    /// The plugin interface for track information retrieving
    /// </summary>
    public interface ITrackInformationPlugin
    {
        /// <summary>
        /// page selects which page of search hits to fetch; hits go to callback.
        /// </summary>
        Task GetTrackInformationSearch(string title, string artist, string extraData, int page, ITrackCallback callback);

        Task<PluginAlbumInformation> GetTrackInformationResult(string id, string data, CancellationToken ct);

        /// <summary>
        /// Album and tracks for an external id (e.g. a CD's disc id); idType says which id system
        /// the id belongs to.
        /// </summary>
        Task<PluginAlbumInformation> GetAlbumInformation(string id, PluginExternalIds idType, CancellationToken ct);
    }
}
