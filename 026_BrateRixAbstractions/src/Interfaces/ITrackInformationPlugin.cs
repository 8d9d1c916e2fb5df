using System.Threading;
using System.Threading.Tasks;
using BrateRix.Abstractions.Entities;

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
    }
}
