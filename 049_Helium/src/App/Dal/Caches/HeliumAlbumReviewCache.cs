/*
 * Holds a set of integer ids; Assign swaps in the caller's set and Exists reports whether an id is
 * in it.
 */
using Helium.App.Dal.Interfaces;

namespace Helium.App.Dal.Caches;

public class HeliumAlbumReviewCache : IHeliumAlbumReviewCache
{
    private HashSet<int> _cache = new ();
    
    public HashSet<int> AlbumReviews => _cache;
    
    public void Assign(HashSet<int> reviews)
    {
        _cache = reviews;
    }

    public bool Exists(int id)
    {
        return _cache.Contains(id);
    }
}
