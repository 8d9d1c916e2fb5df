/*
 * Declares an int-keyed track cache exposed as a ConcurrentDictionary, with two Add overloads: one
 * takes an explicit id and one takes only the track. Predicate lookups see each id and track pair,
 * DeleteTracksFromAlbum takes an album id, and SaveCache and LoadCache each take a file name.
 */
using Helium.App.Models.Types;
using System.Collections.Concurrent;

namespace Helium.App.Dal.Interfaces;

public interface IHeliumTracksCache
{
    HeliumTrack GetById(int id);
    bool Exists(int id);
    void Add(int id, HeliumTrack track);
    ConcurrentDictionary<int, HeliumTrack> Data { get; }
    void DeleteTracksFromAlbum(int albumId);
    void Remove(int id);
    void Clear();
    int Count { get; }
    IEnumerable<KeyValuePair<int, HeliumTrack>> GetManyByExpression(
        Func<KeyValuePair<int, HeliumTrack>, bool> predicate
    );
    HeliumTrack GetItemByExpression(Func<KeyValuePair<int, HeliumTrack>, bool> predicate);
    void Add(HeliumTrack track);
    void SaveCache(string filename);
    void LoadCache(string filename);
}
