using System;
using System.Collections.Concurrent;

namespace Helium.Business.Helpers
{
    /// <summary>
    /// One object of each type, shared by the businesses for as long as the program runs (e.g. the
    /// duplicate finder's Soundex black list of the library searched last).
    /// </summary>
    public class CacheManager
    {
        private readonly ConcurrentDictionary<Type, object> _items = new ConcurrentDictionary<Type, object>();

        public static CacheManager Instance { get; } = new CacheManager();

        /// <summary>Stores the value under its type; null removes what the type held.</summary>
        public void Set<T>(T value) where T : class
        {
            if (value == null)
                _items.TryRemove(typeof(T), out _);
            else
                _items[typeof(T)] = value;
        }

        public T GetTypeOrNull<T>() where T : class
        {
            return _items.TryGetValue(typeof(T), out var value) ? value as T : null;
        }
    }
}
