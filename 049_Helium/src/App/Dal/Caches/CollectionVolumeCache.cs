/*
 * Keeps a dictionary from integer id to HeliumVolume; Assign swaps in the caller's dictionary,
 * which CollectionVolume then returns as is.
 */
using Helium.App.Dal.Interfaces;
using Helium.App.Models.Types;

namespace Helium.App.Dal.Caches;

public class CollectionVolumeCache : ICollectionVolumeCache
{
    private Dictionary<int, HeliumVolume> _cache = new();

    public Dictionary<int, HeliumVolume> CollectionVolume => _cache;

    public void Assign(Dictionary<int, HeliumVolume> data)
    {
        _cache = data;
    }
}
