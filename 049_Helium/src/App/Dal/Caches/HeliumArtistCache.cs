/*
 * Caches HeliumArtist items by ArtistId through the generic cache. It also keeps a separate
 * concurrent map from integer id to lists of HeliumArtistDetailItem, which AssignMapper refills in
 * place.
 */
using System.Collections.Concurrent;
using Helium.App.Dal.Interfaces;
using Helium.App.Models.Types;

namespace Helium.App.Dal.Caches;

public class HeliumArtistCache : HeliumGenericCache<HeliumArtist>, IHeliumArtistCache
{
    private readonly
        ConcurrentDictionary<int, List<HeliumArtistDetailItem>> _artistDetailMappings = new();

    public void Add(HeliumArtist artist)
    {
        Add(artist.ArtistId, artist);
    }

    public ConcurrentDictionary<int, List<HeliumArtistDetailItem>> ArtistDetailMappings => _artistDetailMappings;

    public void AssignMapper(Dictionary<int, List<HeliumArtistDetailItem>> mapper)
    {
        if (_artistDetailMappings.Keys.Count > 0)
        {
            // Each old list is emptied before the map is cleared, so code still holding one sees
            // it empty.
            foreach (var (_, list) in _artistDetailMappings)
            {
                list.Clear();
                list.TrimExcess();
            }

            _artistDetailMappings.Clear();
        }

        foreach (var keyValuePair in mapper)
        {
            // Incoming lists are stored by reference, not copied.
            _artistDetailMappings.TryAdd(keyValuePair.Key, keyValuePair.Value);
        }
    }
}
