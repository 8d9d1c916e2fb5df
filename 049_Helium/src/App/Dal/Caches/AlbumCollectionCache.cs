/*
 * Keeps one integer-to-string dictionary that Assign replaces outright and AlbumsCollections hands
 * out directly.
 */
using Helium.App.Dal.Interfaces;

namespace Helium.App.Dal.Caches;

public class AlbumCollectionCache : IAlbumCollectionCache
{
    private Dictionary<int, string> _cache = new();

    public Dictionary<int, string> AlbumsCollections => _cache;

    public void Assign(Dictionary<int, string> data)
    {
        _cache = data;
    }
}
