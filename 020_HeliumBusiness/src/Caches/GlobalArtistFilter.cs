/*
 * Holds one shared, static set of active artist integers; duplicates are ignored.
 */
using System.Collections.Generic;

namespace Helium.Business.Caches
{
    public static class GlobalArtistFilter
    {
        public static HashSet<int> ActiveArtists = new HashSet<int>();
    }
}
