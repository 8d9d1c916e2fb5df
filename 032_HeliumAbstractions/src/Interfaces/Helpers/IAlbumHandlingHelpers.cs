/*
 * Declares a lookup that gives a list of detail ids for one album id.
 */
using System.Collections.Generic;

namespace Helium.Abstractions.Interfaces.Helpers; 

public interface IAlbumHandlingHelpers {
    public List<int> DetailIdsForAlbum(int albumId);
}
