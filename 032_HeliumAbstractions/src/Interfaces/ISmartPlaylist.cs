/*
 * Resolves smart playlists into track ids, either from a raw query with a custom sort or
 * asynchronously from a container through a query engine.
 */
using System.Threading.Tasks;
using System.Collections.Generic;

using Helium.Abstractions.Types;

namespace Helium.Abstractions.Interfaces
{
    // For processing smart playlists
    public interface ISmartPlaylist
    {
        IEnumerable<int> GetTracksFromQuery(string qry, string customSort);
        Task<IEnumerable<int>> GetTracksForSmartPlaylist(SmartPlaylistContainer smp, IQueryEngine queryEngine);
    }
}
