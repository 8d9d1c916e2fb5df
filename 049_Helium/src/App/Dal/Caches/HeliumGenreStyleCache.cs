/*
 * Keeps HeliumStyle entries in a plain Dictionary keyed by integer id, with lookup,
 * add-or-replace, removal and counting.
 */
using Helium.App.Dal.Interfaces;
using Helium.App.Models.Types;

namespace Helium.App.Dal.Caches;

public class HeliumGenreStyleCache : IHeliumGenreStyleCache
{
    private readonly Dictionary<int, HeliumStyle> _cache = new();

    public HeliumStyle GetById(int id)
    {
        // Returns the type's default value when the id is absent, rather than throwing.
        return _cache.GetValueOrDefault(id);
    }

    public bool Exists(int id)
    {
        return _cache.ContainsKey(id);
    }

    public void Add(int id, HeliumStyle style)
    {
        // Overwrites any style already stored under this id.
        _cache[id] = style;
    }
    
    public Dictionary<int, HeliumStyle> Styles => _cache;

    public void Remove(int id)
    {
        _cache.Remove(id);
    }

    public void Clear()
    {
        _cache.Clear();
    }

    public int Count => _cache.Count;
}
