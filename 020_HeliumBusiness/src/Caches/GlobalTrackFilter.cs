/*
 * Holds one shared, static set of active track integers; duplicates are ignored.
 */
using System.Collections.Generic;

namespace Helium.Business.Caches
{
    public static class GlobalTrackFilter
    {
        public static HashSet<int> ActiveTracks = new HashSet<int>();
    }
}
