/*
 * Holds one shared, static set of active album integers; duplicates are ignored.
 */
using System.Collections.Generic;

namespace Helium.Business.Caches
{
    public static class GlobalAlbumFilter
    {
        public static HashSet<int> ActiveAlbums = new HashSet<int>();
    }
}
