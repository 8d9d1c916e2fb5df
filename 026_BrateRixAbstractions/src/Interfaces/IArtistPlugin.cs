using System.Threading;
using System.Threading.Tasks;
using BrateRix.Abstractions.Entities;

namespace BrateRix.Abstractions.Interfaces
{
    /// <summary>
    /// Artist detail lookup that returns a filled-in artist.
    /// </summary>
    public interface IArtistPlugin
    {
        /// <summary>
        /// Get the artist data
        /// </summary>
        /// <param name="artist">The requested artist object</param>
        /// <param name="ct">Cancellation token</param>
        /// <returns>Artist object with found data</returns>
        Task<PluginArtist> GetArtistData(PluginArtist artist, CancellationToken ct);
    }
}
