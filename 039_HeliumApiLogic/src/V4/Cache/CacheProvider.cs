using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Microsoft.Extensions.Caching.Memory;
using Helium.Api.Models.V4.Interfaces.Cache;
using Helium.Api.Models.V4.Interfaces;
using Helium.Api.Models.V4.Types;

namespace Helium.Api.Logic.V4.Cache
{
    public class CacheProvider : ICacheProvider
    {
        #region Private Members

        private readonly IImagePathHelper _imagePathHelper;
        private readonly IMemoryCache _cache;
        private readonly HashSet<string> _cacheKeys;

        #endregion

        #region Constructor

        public CacheProvider(IImagePathHelper imagePathHelper, IMemoryCache memoryCache)
        {
            _imagePathHelper = imagePathHelper;
            _cache = memoryCache;
            _cacheKeys = new HashSet<string>();
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Recomputed on each read, so every caller gets an expiry two hours after its own call.
        /// </summary>
        public static DateTimeOffset CacheExpiry => DateTimeOffset.Now.AddHours(2);

        #endregion

        #region ICacheProvider Implementation 

        /// <summary>
        /// Gets data in cache objects.
        /// </summary>
        /// <typeparam name="T">Type of your cache object.</typeparam>
        /// <param name="key">Unique key used to identify your cache object.</param>
        /// <param name="absoluteExpiry">Absolute expiration of cache object.</param>
        /// <param name="retrieveData">Function which retrieves data to be cached if container doesn't exist.</param>
        /// <returns>The data.</returns>
        public T Get<T>(string key, DateTimeOffset absoluteExpiry, Func<T> retrieveData)
        {
            // Check-then-fill is not atomic; concurrent misses on the same key each run
            // retrieveData and the last Set wins.
            if (!TryGetValue(key, out T value))
            {
                value = retrieveData();
                _cache.Set(key, value, absoluteExpiry);
                // Keys are tracked so that a full invalidate can remove them; IMemoryCache cannot
                // enumerate its own entries.
                lock (_cacheKeys)
                {
                    _cacheKeys.Add(key);
                }

                return value;
            }

            return value;
        }

        /// <summary>
        /// Gets data in cache objects.
        /// </summary>
        /// <typeparam name="T">Type of your cache object.</typeparam>
        /// <param name="key">Unique key used to identify your cache object.</param>
        /// <param name="absoluteExpiry">Absolute expiration of cache object.</param>
        /// <param name="retrieveData">Async Function which retrieves data to be cached if container doesn't exist.</param>
        /// <returns>The data.</returns>
        public async Task<T> GetAsync<T>(string key, DateTimeOffset absoluteExpiry, Func<Task<T>> retrieveData)
        {
            if (!TryGetValue(key, out T value))
            {
                value = await retrieveData();
                _cache.Set(key, value, absoluteExpiry);
                lock (_cacheKeys)
                {
                    _cacheKeys.Add(key);
                }

                return value;
            }

            return value;
        }

        /// <summary>
        /// Sets data into the cache.
        /// </summary>
        /// <typeparam name="T">Type of your cache.</typeparam>
        /// <param name="key">Unique identifier of cache object.</param>
        /// <param name="data">The data to be cached.</param>
        /// <param name="absoluteExpiry">The absolute expiration time.</param>
        public void Set<T>(string key, T data, DateTimeOffset absoluteExpiry)
        {
            _cache.Set(key, data, absoluteExpiry);
            lock (_cacheKeys)
            {
                _cacheKeys.Add(key);
            }
        }

        /// <summary>
        /// Invalidates cache. Either all cache, or those under a specified partition.
        /// </summary>
        /// <param name="key">Optional. The key of a particular container to remove from cache.</param>
        public void Invalidate(string key = null)
        {
            // With no key, every tracked entry is removed and the artwork files on disk are
            // deleted as well.
            if (key == null)
            {
                // Tracked keys are never removed from the set, including after a single-key
                // invalidate or expiry; removing an absent key is harmless.
                lock (_cacheKeys)
                {
                    foreach (var cacheKey in _cacheKeys)
                    {
                        _cache.Remove(cacheKey);
                    }
                }

                CleanImageCache();
            }
            else
            {
                // A single-key invalidate leaves the image files on disk.
                _cache.Remove(key);
            }
        }

        #endregion

        #region Private Methods

        private void CleanImageCache()
        {
            // Only files directly in each folder are deleted; subdirectories are left in place,
            // and a missing folder is skipped.
            var converterThumbPath = _imagePathHelper.GetImageBasePath(ImageType.Converter);

            // Clear Converter Image Cache
            if (Directory.Exists(converterThumbPath))
            {
                var files = Directory.GetFiles(converterThumbPath);
                foreach (var file in files)
                {
                    File.Delete(file);
                }
            }

            var artistThumbPath = _imagePathHelper.GetImageBasePath(ImageType.Artist);

            // Clear Artist Image Cache
            if (Directory.Exists(artistThumbPath))
            {
                var files = Directory.GetFiles(artistThumbPath);
                foreach (var file in files)
                {
                    File.Delete(file);
                }
            }

            var albumThumbPath = _imagePathHelper.GetImageBasePath(ImageType.Album);

            // Clear Album Image Cache
            if (Directory.Exists(albumThumbPath))
            {
                var files = Directory.GetFiles(albumThumbPath);
                foreach (var file in files)
                {
                    File.Delete(file);
                }
            }
        }

        private bool TryGetValue<T>(string key, out T value)
        {
            var cacheValue = _cache.Get<T>(key);
            // A stored null or a missing key both count as a miss, so a null result is fetched
            // again on every call.
            if (cacheValue == null)
            {
                value = default;
                return false;
            }

            try
            {
                value = cacheValue;
                return true;
            }
            catch
            {
                value = default;
                return false;
            }
        }

        #endregion
    }
}
