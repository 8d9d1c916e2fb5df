/*
 * Caches HeliumTrack items keyed by DetailId, and can drop every track whose AlbumId matches a
 * given album.
 */
using System.Collections.Concurrent;
using Helium.App.Dal.Interfaces;
using Helium.App.Models.Types;

namespace Helium.App.Dal.Caches;

public class HeliumTracksCache : HeliumGenericCache<HeliumTrack>, IHeliumTracksCache
{
    public void DeleteTracksFromAlbum(int albumId)
    {
        // Matching keys are gathered in one pass and then removed in a second pass.
        List<int> tracksToRemove = new();
        
        foreach (var key in Data.Keys)
        {
            if (Data[key].AlbumId == albumId)
            {
                tracksToRemove.Add(key);
            }
        }
        
        foreach (var id in tracksToRemove)
        {
            Data.TryRemove(id, out _);
        }
    }

    public void Add(HeliumTrack track)
    {
        Add(track.DetailId, track);
    }
}
