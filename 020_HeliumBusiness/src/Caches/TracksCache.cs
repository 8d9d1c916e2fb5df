using System.Collections.Generic;
using Helium.App.Dal.Caches;
using Helium.App.Dal.Interfaces;
using Helium.App.Models.Types;

namespace Helium.Business.Caches
{
    /// <summary>
    /// The tracks the business classes read and evict by detail id: the entries of the desktop's
    /// track cache (049), which the program hands in through Cache.
    /// </summary>
    public static class TracksCache
    {
        public static IHeliumTracksCache Cache { get; set; } = new HeliumTracksCache();

        public static IDictionary<int, HeliumTrack> Tracks => Cache.Data;
    }
}
