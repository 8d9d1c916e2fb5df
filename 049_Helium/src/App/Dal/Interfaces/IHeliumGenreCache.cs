/*
 * Declares an int-keyed genre cache exposed as a ConcurrentDictionary; Add takes the id separately
 * from the HeliumGenre, so the caller chooses the key.
 */
using Helium.App.Models.Types;
using System.Collections.Concurrent;

namespace Helium.App.Dal.Interfaces;

public interface IHeliumGenreCache
{
    HeliumGenre GetById(int id);
    bool Exists(int id);
    void Add(int id, HeliumGenre genre);
    ConcurrentDictionary<int, HeliumGenre> Data { get; }
    void Remove(int id);
    void Clear();
    int Count { get; }
}
