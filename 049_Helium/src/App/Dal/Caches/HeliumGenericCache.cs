/*
 * Provides an id-keyed store over a ConcurrentDictionary, with lookup, predicate search,
 * add-or-replace, removal and a JSON round trip to a file. SaveCache writes the current contents,
 * and LoadCache replaces the whole dictionary with what the file holds, dropping anything added
 * before.
 */
using System.Collections.Concurrent;
using System.Text.Json;

namespace Helium.App.Dal.Caches;

public class HeliumGenericCache<T>
{
    private ConcurrentDictionary<int, T> _cache = new ();

    public bool Exists(int id)
    {
        return _cache.ContainsKey(id);
    }

    public T? GetById(int id)
    {
        // A missing id yields default(T), which is null for reference types; use Exists to tell
        // that apart from a stored default.
        return _cache.TryGetValue(id, out var value) ? value : default(T);
    }

    public KeyValuePair<int, T> GetPairByExpression(Func<KeyValuePair<int, T>, bool> predicate)
    {
        // With no match this returns a pair with key 0 and a default value; which match counts as
        // first follows dictionary enumeration order, which is not defined.
        return _cache!.FirstOrDefault(predicate);
    }

    public T? GetItemByExpression(Func<KeyValuePair<int, T>, bool> predicate)
    {
        var data = _cache!.FirstOrDefault(predicate);
        return data.Value != null ? data.Value : default(T);
    }

    public IEnumerable<KeyValuePair<int, T>> GetManyByExpression(Func<KeyValuePair<int, T>, bool> predicate)
    {
        return _cache!.Where(predicate);
    }

    public void Add(int id, T data)
    {
        // The indexer adds a new id or overwrites the existing entry, so adding an id twice keeps
        // only the later value.
        _cache[id] = data;
    }

    public ConcurrentDictionary<int, T> Data => _cache;

    public void Remove(int id)
    {
        _cache.TryRemove(id, out _);
    }

    public void Clear()
    {
        _cache.Clear();
    }

    public void SaveCache(string filename)
    {
        SaveConcurrentDictionary(_cache, filename);
    }

    public void LoadCache(string filename)
    {
        // The field is reassigned rather than refilled, so a reference taken earlier from Data
        // keeps pointing at the old dictionary.
        _cache = LoadConcurrentDictionary<int, T>(filename);
    }

    public int Count => _cache!.Count;

    private static void SaveConcurrentDictionary<TKey, TValue>(
        ConcurrentDictionary<TKey, TValue> dictionary, string filePath)
    {
        var json = JsonSerializer.Serialize(dictionary);
        File.WriteAllText(filePath, json);
    }

    private static ConcurrentDictionary<TKey, TValue> LoadConcurrentDictionary<TKey, TValue>(string filePath)
    {
        var json = File.ReadAllText(filePath);
        // System.Text.Json writes the int keys as JSON property names, and reads them back as ints
        // here.
        return JsonSerializer.Deserialize<ConcurrentDictionary<TKey, TValue>>(json);
    }
}
