/*
 * Thread-safe static cache of album images keyed by id, with a pending set that lets one caller
 * claim an id before loading it. Add, SetBlank and Remove all clear the pending mark.
 */
using System.Collections.Concurrent;
using System.Windows.Media;

namespace Helium.App.Classes;

public static class HeliumAlbumPictureCache
{
    //cache: key = album id, value = BitmapImage
    private static readonly ConcurrentDictionary<string, ImageSource> _cache = new();
    /// <summary>
    /// Only the keys matter; the byte value is a placeholder.
    /// </summary>
    private static readonly ConcurrentDictionary<string, byte> _pending = new();

    public static void Remove(string id)
    {
        _cache.TryRemove(id, out var value);
        _pending.TryRemove(id, out _);
    }

    /// <summary>
    /// (true, null) means a blank was stored, which differs from (false, null), meaning nothing is
    /// cached.
    /// </summary>
    public static (bool, ImageSource) TryGetValue(string id)
    {
        if (_cache.TryGetValue(id, out var img))
        {
            return (true, img);
        }

        return (false, null);
    }

    /// <summary>
    /// Stores no image (= blank) for the album
    /// </summary>
    public static void SetBlank(string id)
    {
        // A null entry counts as found, so the album is not loaded again.
        _cache[id] = null;
        _pending.TryRemove(id, out _);
    }

    public static void Add(string id, ImageSource data)
    {
        // freeze (threadsafe)
        if (data is { CanFreeze: true, IsFrozen: false })
        {
            // A frozen WPF Freezable can be read from other threads.
            data.Freeze();
        }

        _cache[id] = data;
        _pending.TryRemove(id, out _);
    }
    
    public static bool TryMarkPending(string id)
    {
        // True only for the first caller until the mark is cleared.
        return _pending.TryAdd(id, 0);
    }
}
