/*
 * Caches feature usages by license key, optional sub-key and feature code, each until an expiry
 * time. Set stores a batch under one shared expiry and overwrites earlier entries with the same
 * key. Reads drop expired entries as they find them.
 */
using System.Collections.Concurrent;

namespace Dorvatix.Licensing;

internal sealed class FeatureCache
{
	/// <summary>
	/// Static, so every instance shares one cache.
	/// </summary>
	private static readonly ConcurrentDictionary<(string LicenseKey, string SubKey, string FeatureCode), (DateTime ExpireTime, FeatureUsage FeatureUsage)> _cache = new();
	private readonly TimeSpan _defaultTtl = TimeSpan.FromMinutes(5);

	public void Set(string licenseKey, string? subKey, IEnumerable<FeatureUsage> featureUsages, TimeSpan? ttl = null)
	{
		var expireTime = DateTime.UtcNow.Add(ttl ?? _defaultTtl);

		foreach (var featureUsage in featureUsages)
		{
			var key = (licenseKey, subKey, featureUsage.Feature.Code);
			_cache[key] = (expireTime, featureUsage);
		}
	}

	public void Remove(string licenseKey, string? subKey, string featureCode)
	{
		_cache.TryRemove((licenseKey, subKey, featureCode), out _);
	}
	
	public void RemoveByLicenseKey(string licenseKey, string featureCode)
	{
		// Matches every sub-key for this license and feature, null included.
		var keysToRemove = _cache.Keys.Where(x => x.FeatureCode == featureCode && x.LicenseKey == licenseKey);

		foreach (var key in keysToRemove)
		{
			_cache.TryRemove(key, out _);
		}
	}

	public FeatureUsage? GetFeatureUsage(string licenseKey, string? subKey, string featureCode)
	{
		if (_cache.TryGetValue((licenseKey, subKey, featureCode), out var rec))
		{
			// An expired entry is removed and reported as missing.
			if (rec.ExpireTime > DateTime.UtcNow)
				return rec.FeatureUsage;

			_cache.TryRemove((licenseKey, subKey, featureCode), out _);
		}
		return null;
	}

	public string BuildSubKey(params string[] subKeys)
	{
		// For example ("a", "b") gives "a_b".
		return string.Join("_", subKeys);
	}
}
