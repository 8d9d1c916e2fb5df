/*
 * Shares one process-wide, mutable set of album IDs through a static field.
 */
using System.Collections.Generic;

namespace Helium.Dal.Core
{
    public static class GlobalStates
    {
        public static HashSet<int> AddedAlbumIds = new HashSet<int>();
    }
}
