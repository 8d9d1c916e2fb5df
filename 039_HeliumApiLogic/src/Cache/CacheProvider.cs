/*
 * Wraps an IMemoryCache so callers read through it: on a miss, the supplied delegate produces the
 * value, which is stored with an absolute expiry. Every key stored through Get, GetAsync or Set is
 * also recorded in a static dictionary shared by all instances. That record lets Invalidate with
 * no key remove each recorded entry and then delete the files in the artist, playlist and folder
 * image directories. Invalidate with a key removes only that one entry.
 */
using System.Collections.Concurrent;
using Helium.Api.Models.Interfaces.Cache;
using Helium.Api.Models.Types;
using Microsoft.Extensions.Caching.Memory;

namespace Helium.Api.Logic.Cache;

public class CacheProvider : ICacheProvider
{
    /// <summary>
    /// Used as a set of keys; the byte value is ignored. Being static, it holds keys stored by
    /// every instance, and nothing here ever removes entries from it.
    /// </summary>
    private static readonly ConcurrentDictionary<string, byte> CacheKeys = new();
    private readonly Models.Interfaces.IImagePathHelper _imagePathHelper;
    private readonly IMemoryCache _cache;

    public CacheProvider(Models.Interfaces.IImagePathHelper imagePathHelper, IMemoryCache memoryCache)
    {
        _imagePathHelper = imagePathHelper;
        _cache = memoryCache;
    }

    // Default cache expiry time
    public static DateTimeOffset CacheExpiry => DateTimeOffset.Now.AddHours(2);

    /// <summary>
    /// A stored null counts as a miss, so a delegate that returns null runs again on every call.
    /// </summary>
    public T Get<T>(string key, DateTimeOffset absoluteExpiry, Func<T> retrieveData)
    {
        // Try to get the value from the cache
        // If we can't get it the cache then call retrieveData
        if (!TryGetValue(key, out T? value))
        {
            value = retrieveData.Invoke();

             _cache.Set(key, value, absoluteExpiry);

            // When we have  cached something, then we store the key
            CacheKeys.TryAdd(key, 0);
        }

        return value!;
    }

    public async Task<T> GetAsync<T>(
        string key,
        DateTimeOffset absoluteExpiry,
        Func<Task<T>> retrieveData)
    {
        if (!TryGetValue(key, out T? value))
        {
            value = await retrieveData();

            _cache.Set(key, value, absoluteExpiry);

            // When we have  cached something, then we store the key
            CacheKeys.TryAdd(key, 0);
        }

        return value!;
    }

    public void Set<T>(string key, T data, DateTimeOffset absoluteExpiry)
    {
        _cache.Set(key, data, absoluteExpiry);
        CacheKeys.TryAdd(key, 0);
    }

    /// <summary>
    /// Null means every key recorded in CacheKeys plus the image files; a given key is removed from
    /// the memory cache only and stays recorded.
    /// </summary>
    public void Invalidate(string? key = null)
    {
        if (key == null)
        {
            foreach (var cacheKey in CacheKeys.Keys)
            {
                _cache.Remove(cacheKey);
            }

            CleanImageCache();
        }
        else
        {
            _cache.Remove(key);
        }
    }

    /// <summary>
    /// Deletes only files directly inside each directory, not subdirectories; a directory that does
    /// not exist is skipped.
    /// </summary>
    private void CleanImageCache()
    {
        var artistImagePath = _imagePathHelper.GetImageBasePath(ImageType.Artist);
        if (Directory.Exists(artistImagePath))
        {
            foreach (string tmpFile in Directory.GetFiles(artistImagePath))
            {
                File.Delete(tmpFile);
            }
        }

        var playlistImagePath = _imagePathHelper.GetImageBasePath(ImageType.Playlist);
        if (Directory.Exists(playlistImagePath))
        {
            foreach (string tmpFile in Directory.GetFiles(playlistImagePath))
            {
                File.Delete(tmpFile);
            }
        }

        var folderImagePath = _imagePathHelper.GetImageBasePath(ImageType.Folder);
        if (Directory.Exists(folderImagePath))
        {
            foreach (string tmpFile in Directory.GetFiles(folderImagePath))
            {
                File.Delete(tmpFile);
            }
        }
    }


    public bool TryGet<T>(string key, out T? value)
    {
        return TryGetValue(key, out value);
    }

    /// <summary>
    /// Returns false for a null entry and also when the cast to T throws, reporting both as a miss
    /// with value set to default.
    /// </summary>
    private bool TryGetValue<T>(string key, out T? value)
    {
        var cacheValue = _cache.Get<T?>(key);

        if (cacheValue == null)
        {
            value = default;
            return false;
        }

        try
        {
            value = (T?)cacheValue;
            return true;
        }
        catch
        {
            value = default;
            return false;
        }
    }
}
