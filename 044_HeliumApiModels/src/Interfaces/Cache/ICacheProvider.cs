/*
 * Keyed cache with absolute expiry times. Get and GetAsync take a callback that supplies the data,
 * and Invalidate's key is optional.
 */
using System;
using System.Threading.Tasks;

namespace Helium.Api.Models.Interfaces.Cache;

public interface ICacheProvider
{
	T? Get<T>(string key, DateTimeOffset absoluteExpiry, Func<T> retrieveData);

    bool TryGet<T>(string key, out T? value);

	void Invalidate(string key = null!);

	void Set<T>(string key, T data, DateTimeOffset absoluteExpiry);

	Task<T?> GetAsync<T>(string key, DateTimeOffset absoluteExpiry, Func<Task<T>> retrieveData);
}
