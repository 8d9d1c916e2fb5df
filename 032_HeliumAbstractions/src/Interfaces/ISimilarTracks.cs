/*
 * Returns similar track ids for a detail id and a user, given a set of filtered tracks.
 */
using System.Collections.Generic;

namespace Helium.Abstractions.Interfaces
{
    public interface ISimilarTracks
    {
        IEnumerable<int> GetSimilarTracks(int detailid, int userId, HashSet<int> filteredTracks);
    }
}
