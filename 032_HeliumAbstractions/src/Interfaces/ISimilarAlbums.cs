/*
 * Returns ids of albums similar to the given album, with an optional set of filtered ids.
 */
using System.Collections.Generic;

namespace Helium.Abstractions.Interfaces
{
    public interface ISimilarAlbums
    {
        IEnumerable<int> GetSimilarAlbums(int albumId, HashSet<int> filteredIds = null);
    }
}
