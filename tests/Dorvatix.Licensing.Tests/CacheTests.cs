/*
 * Checks that FeatureCache keeps entries per license key, sub-key and feature, and that removal by
 * key and feature clears that feature under every sub-key while other features and keys stay. It
 * also checks that entries given a negative lifetime read as absent in both caches. The GUID-based
 * key keeps each test's entries apart.
 */
namespace Dorvatix.Licensing.Tests;

public class CacheTests
{
	private readonly string _key = "key-" + Guid.NewGuid();

	private static FeatureUsage Usage(string featureCode) => new() { Feature = new Feature { Code = featureCode } };

	[Fact]
	public void FeatureCacheKeepsAnEntryPerSubKeyAndRemovesEveryOneOfAFeature()
	{
		var cache = new FeatureCache();
		string otherKey = _key + "-other";
		cache.Set(_key, "a", [Usage("seats"), Usage("edition")]);
		cache.Set(_key, "b", [Usage("seats")]);
		cache.Set(otherKey, "a", [Usage("seats")]);

		Assert.NotNull(cache.GetFeatureUsage(_key, "b", "seats"));
		// A sub-key that was never set gives null, even though the feature exists under other
		// sub-keys.
		Assert.Null(cache.GetFeatureUsage(_key, "c", "seats"));

		cache.RemoveByLicenseKey(_key, "seats");

		Assert.Null(cache.GetFeatureUsage(_key, "a", "seats"));
		Assert.Null(cache.GetFeatureUsage(_key, "b", "seats"));
		Assert.NotNull(cache.GetFeatureUsage(_key, "a", "edition"));
		Assert.NotNull(cache.GetFeatureUsage(otherKey, "a", "seats"));
	}

	[Fact]
	public void ExpiredEntriesAreMissing()
	{
		var featureCache = new FeatureCache();
		// A lifetime of minus one second is already past when the entry is set.
		featureCache.Set(_key, "", [Usage("seats")], TimeSpan.FromSeconds(-1));
		featureCache.Set(_key, "", [Usage("edition")]);
		Assert.Null(featureCache.GetFeatureUsage(_key, "", "seats"));
		Assert.NotNull(featureCache.GetFeatureUsage(_key, "", "edition"));

		var keyCache = new LicenseKeyCache();
		keyCache.Set(_key, TimeSpan.FromSeconds(-1));
		Assert.False(keyCache.HasValidLicense(_key));
	}
}
