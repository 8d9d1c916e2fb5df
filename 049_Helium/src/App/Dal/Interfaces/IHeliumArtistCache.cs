/*
 * Declares an int-keyed artist cache exposed as a ConcurrentDictionary, plus a second concurrent
 * map from an int to lists of HeliumArtistDetailItem. AssignMapper takes that map as a plain
 * Dictionary, so callers build it without concurrent types.
 */
using Helium.App.Models.Types;
using System.Collections.Concurrent;

namespace Helium.App.Dal.Interfaces;

public interface IHeliumArtistCache
{
    HeliumArtist GetById(int id);
    bool Exists(int id);
    void Add(HeliumArtist artist);
    ConcurrentDictionary<int, HeliumArtist> Data { get; }
    void Remove(int id);
    void Clear();
    int Count { get; }
    ConcurrentDictionary<int, List<HeliumArtistDetailItem>> ArtistDetailMappings { get; }
    void AssignMapper(Dictionary<int, List<HeliumArtistDetailItem>> mapper);
    /// <summary>
    /// Each predicate receives the whole KeyValuePair, so a filter can test the id as well as the
    /// artist.
    /// </summary>
    HeliumArtist GetItemByExpression(Func<KeyValuePair<int, HeliumArtist>, bool> predicate);
    KeyValuePair<int, HeliumArtist> GetPairByExpression(
        Func<KeyValuePair<int, HeliumArtist>, bool> predicate
    );
    IEnumerable<KeyValuePair<int, HeliumArtist>> GetManyByExpression(
        Func<KeyValuePair<int, HeliumArtist>, bool> predicate
    );
}
