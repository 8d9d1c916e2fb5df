/*
 * Declares an int-keyed cache of HeliumStyle values, exposed as a plain Dictionary rather than a
 * ConcurrentDictionary as in the genre cache.
 */
using Helium.App.Models.Types;

namespace Helium.App.Dal.Interfaces;

public interface IHeliumGenreStyleCache
{
    HeliumStyle GetById(int id);
    bool Exists(int id);
    void Add(int id, HeliumStyle style);
    Dictionary<int, HeliumStyle> Styles { get; }
    void Remove(int id);
    void Clear();
    int Count { get; }
}
