using System.Collections.Generic;
using Helium.App.Dal.Caches;
using Helium.App.Dal.Interfaces;
using Helium.App.Models.Types;

namespace Helium.Business.Caches
{
    /// <summary>
    /// The genre styles by id: the entries of the desktop's style cache (049), handed in through Cache.
    /// </summary>
    public static class GenreStyleCache
    {
        public static IHeliumGenreStyleCache Cache { get; set; } = new HeliumGenreStyleCache();

        public static Dictionary<int, HeliumStyle> GenreStylesCache => Cache.Styles;
    }
}
