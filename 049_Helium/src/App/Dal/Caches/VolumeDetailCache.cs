/*
 * Maps an integer id to a list of integer ids; Assign swaps in the caller's dictionary wholesale.
 */
using Helium.App.Dal.Interfaces;

namespace Helium.App.Dal.Caches;

public class VolumeDetailCache : IVolumeDetailCache
{
    private Dictionary<int, List<int>> _cache = new();

    public Dictionary<int, List<int>> VolumeDetailItems => _cache;

    public bool Exists(int id)
    {
        return _cache.ContainsKey(id);
    }

    public void Add(int id)
    {
        // Dictionary.Add throws if the id is already present, so check Exists first.
        _cache.Add(id, new List<int>());
    }

    public void Assign(Dictionary<int, List<int>> data)
    {
        _cache = data;
    }
}
