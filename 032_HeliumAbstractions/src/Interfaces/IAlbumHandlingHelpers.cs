/*
 * Declares a lookup from an album id to a list of detail ids.
 */
using System.Collections.Generic;

namespace Helium.Abstractions.Interfaces
{
    public interface IAlbumHandlingHelpers
    {
        List<int> DetailIdsForAlbum(int albumId);
    }
}
