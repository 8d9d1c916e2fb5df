/*
 * Holds one shared, static set of active label integers; duplicates are ignored.
 */
using System.Collections.Generic;

namespace Helium.Business.Caches
{
    public static class GlobalLabelFilter
    {
        public static HashSet<int> ActiveLabels = new HashSet<int>();
    }
}
