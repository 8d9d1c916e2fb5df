/*
 * Declares a cache of HeliumVolume values keyed by int, with Assign taking a whole dictionary at
 * once.
 */
using Helium.App.Models.Types;

namespace Helium.App.Dal.Interfaces;

public interface ICollectionVolumeCache
{
    Dictionary<int, HeliumVolume> CollectionVolume { get; }
    void Assign(Dictionary<int, HeliumVolume> data);
}
