using System.Collections.Generic;
using Helium.App.Dal.Caches;
using Helium.App.Dal.Interfaces;
using Helium.App.Models.Types;

namespace Helium.Business.Caches
{
    /// <summary>
    /// The genre styles by id, in a style cache (049) of the business's own: the registered one is only refilled by the genre page, which drops the [Uncategorized] placeholder.
    /// </summary>
    public static class GenreStyleCache
    {
        public static IHeliumGenreStyleCache Cache { get; set; } = new HeliumGenreStyleCache();

        public static Dictionary<int, HeliumStyle> GenreStylesCache => Cache.Styles;
    }
}
