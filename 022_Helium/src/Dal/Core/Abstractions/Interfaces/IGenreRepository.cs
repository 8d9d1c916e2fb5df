/*
 * Caches genre names against their ids. GetGenreIdCacheOnly looks only in the cache, while
 * GetGenreId also gets a connection it can use.
 */
namespace Helium.Dal.Core.Abstractions.Interfaces;

using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;

public interface IGenreRepository
{
    bool IsPopulated { get; }
    void Populate();
    Task PopulateAsync();
    void AddToCache(string genre, int id);
    int GetGenreId(string genre, IDbConnection con);
    int GetGenreIdCacheOnly(string genre);
    List<string> GetGenreList { get; }
    int CreateGenre(string genre, IDbConnection con);
    /// <summary>
    /// CreateGenreEx runs inside the caller's transaction and returns a bool, whereas CreateGenre
    /// returns an int.
    /// </summary>
    bool CreateGenreEx(string genre, IDbConnection con, IDbTransaction trans);
    Task<bool> CreateGenreExAsync(string genre, IConnection con, IDbTransaction trans);
    void RemoveOrphanedGenres();
}
