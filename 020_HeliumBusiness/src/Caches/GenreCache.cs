using System.Collections.Generic;
using Helium.App.Dal.Caches;
using Helium.App.Dal.Interfaces;
using Helium.App.Models.Types;

namespace Helium.Business.Caches
{
    /// <summary>
    /// The genres by id: the entries of the desktop's genre cache (049), handed in through Cache.
    /// </summary>
    public static class GenreCache
    {
        public static IHeliumGenreCache Cache { get; set; } = new HeliumGenreCache();

        public static IDictionary<int, HeliumGenre> GenresCache => Cache.Data;
    }
}
