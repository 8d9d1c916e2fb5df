/*
 * Declares a keyed cache with absolute expiry. Its Get and GetAsync take a delegate, synchronous
 * or asynchronous, that supplies the data, and Invalidate accepts a null key.
 */
namespace Helium.Api.Models.V4.Interfaces.Cache;

public interface ICacheProvider
{
    T Get<T>(string key, DateTimeOffset absoluteExpiry, Func<T> retrieveData);

    void Invalidate(string? key = null);

    void Set<T>(string key, T data, DateTimeOffset absoluteExpiry);

    Task<T> GetAsync<T>(string key, DateTimeOffset absoluteExpiry, Func<Task<T>> retrieveData);
}
