/*
 * Looks up genre ids by name with a cache that can be filled, extended and read without the
 * database. Genres can also be created and orphans removed.
 */
using System.Collections.Generic;

namespace Helium.Abstractions.Interfaces.Dal
{
    public interface IGenreRepository
    {
        void Populate();
        void AddToCache(string genre, int id);
        int GetGenreId(string genre);
        int GetGenreIdCacheOnly(string genre);
        List<string> GetGenreList { get; }
        int CreateGenre(string genre);
        void RemoveOrphanedGenres();
    }
}
