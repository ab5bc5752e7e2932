/*
 * Remembers which license keys were found valid, each until an expiry time, one hour by default.
 */
using System.Collections.Concurrent;

namespace Dorvatix.Licensing;

internal sealed class LicenseKeyCache
{
	/// <summary>
	/// Static, so every instance sees the same entries.
	/// </summary>
	private static readonly ConcurrentDictionary<string, DateTime> _cache = new();
	private readonly TimeSpan _defaultTtl = TimeSpan.FromHours(1);

	public void Set(string licenseKey, TimeSpan? ttl = null)
	{
		_cache[licenseKey] = DateTime.UtcNow.Add(ttl ?? _defaultTtl);
	}

	public void Remove(string licenseKey)
	{
		_cache.TryRemove(licenseKey, out _);
	}

	public bool HasValidLicense(string licenseKey)
	{
		if (_cache.TryGetValue(licenseKey, out var expireTime))
		{
			if (expireTime > DateTime.UtcNow)
				return true;

			// An expired key is removed when read, so later checks miss it as well.
			_cache.TryRemove(licenseKey, out _);
		}

		return false;
	}
}
