/*
 * Declares an int-keyed label cache exposed as a ConcurrentDictionary, with Add taking the id
 * separately from the label.
 */
using Helium.App.Models.Types;
using System.Collections.Concurrent;

namespace Helium.App.Dal.Interfaces;

public interface IHeliumLabelCache
{
    ConcurrentDictionary<int, HeliumLabel> Data { get; }
    void Remove(int id);
    bool Exists(int id);
    HeliumLabel GetById(int id);
    void Add(int id, HeliumLabel label);
    /// <summary>
    /// The predicate sees each whole KeyValuePair, so a filter can match on the id as well as the
    /// label.
    /// </summary>
    HeliumLabel GetItemByExpression(Func<KeyValuePair<int, HeliumLabel>, bool> predicate);
    KeyValuePair<int, HeliumLabel> GetPairByExpression(
        Func<KeyValuePair<int, HeliumLabel>, bool> predicate
    );
}
