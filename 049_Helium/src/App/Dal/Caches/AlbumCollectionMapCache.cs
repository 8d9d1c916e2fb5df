/*
 * Holds an integer-id-to-id-list map that Assign replaces whole; Exists checks only the keys, not
 * the ids inside the lists.
 */
using Helium.App.Dal.Interfaces;

namespace Helium.App.Dal.Caches;

public class AlbumCollectionMapCache : IAlbumCollectionMapCache
{
    private Dictionary<int, List<int>> _cache = new();

    public Dictionary<int, List<int>> AlbumCollectionMap => _cache;

    public void Assign(Dictionary<int, List<int>> data)
    {
        _cache = data;
    }

    public bool Exists(int id)
    {
        return _cache.ContainsKey(id);
    }
}
