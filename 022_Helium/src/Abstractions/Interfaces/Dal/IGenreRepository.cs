/*
 * Contract for a genre lookup that keeps a name-to-id cache. Populate loads the cache, the
 * cache-only getter takes no connection, and the create methods add genres with or without a
 * transaction.
 */
using System.Collections.Generic;
using System.Data;

namespace Helium.Abstractions.Interfaces.Dal
{
    public interface IGenreRepository
    {
        void Populate();
        void AddToCache(string genre, int id);
        int GetGenreId(string genre, IDbConnection con);
        int GetGenreIdCacheOnly(string genre);
        List<string> GetGenreList { get; }
        int CreateGenre(string genre, IDbConnection con);
        void CreateGenreEx(string genre, IDbConnection con, IDbTransaction trans);
        void RemoveOrphanedGenres();
    }
}
