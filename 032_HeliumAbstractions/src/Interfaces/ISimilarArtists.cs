/*
 * Returns ids of artists similar to the given artist id.
 */
using System.Collections.Generic;

namespace Helium.Abstractions.Interfaces
{
    public interface ISimilarArtists
    {
        IEnumerable<int> GetSimilarArtists(int artistId);
    }
}
