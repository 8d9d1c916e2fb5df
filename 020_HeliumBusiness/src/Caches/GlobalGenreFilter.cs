/*
 * Holds one shared, static set of active genre integers; duplicates are ignored.
 */
using System.Collections.Generic;

namespace Helium.Business.Caches
{
    public static class GlobalGenreFilter
    {
        public static HashSet<int> ActiveGenres = new HashSet<int>();
    }
}
