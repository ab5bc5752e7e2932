/*
 * Exposes licensing operations by forwarding requests to a web API client and fronting two
 * per-instance caches. License validation skips the network when the key cache holds a valid
 * entry. Otherwise the API response is checked in stages, and the key is cached only when every
 * check passes. Feature checks split the requested features into cached and uncached ones, query
 * the API only for the uncached ones, and merge the results. A successful rule update evicts the
 * matching cached usage so that the next check refetches it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Dorvatix.Licensing.Internal;

namespace Dorvatix.Licensing
{
    public sealed class LicenseService
    {
        private readonly LicenseWebApi _licenseWebApi = new LicenseWebApi();
        /// <summary>
        /// Both caches live per instance, so separate LicenseService objects share no validated
        /// keys or feature results.
        /// </summary>
        private readonly LicenseKeyCache _licenseKeyCache = new LicenseKeyCache();
        private readonly FeatureCache _featureCache = new FeatureCache();

        public Task<GetLicenseResponse> GetLicenseAsync(string licenseKey, bool useTls12 = false)
        {
            return _licenseWebApi.GetLicenseAsync(licenseKey, useTls12);
        }

        public Task<GetLicenseResponse> GetLicenseAsync(string licenseKey,
            Dictionary<string, object> additionalData, bool useTls12 = false)
        {
            return _licenseWebApi.GetLicenseAsync(licenseKey, additionalData, useTls12);
        }

        /// <summary>
        /// Returns early when the key is cached as valid; otherwise throws LicenseException unless
        /// the response and its License both pass.
        /// </summary>
        public async Task EnsureValidLicenseAsync(string licenseKey, bool useTls12 = false)
        {
            if (_licenseKeyCache.HasValidLicense(licenseKey))
            {
                return;
            }

            GetLicenseResponse getLicenseResponse = await _licenseWebApi.GetLicenseAsync(licenseKey, useTls12)
                .ConfigureAwait(false);

            // A response-level error is checked before the license itself, and any captured
            // exception becomes the inner exception.
            if (!getLicenseResponse.IsValid)
            {
                if (getLicenseResponse.Exception is null)
                {
                    throw new LicenseException(getLicenseResponse.ErrorMessage);
                }

                throw new LicenseException(getLicenseResponse.ErrorMessage, getLicenseResponse.Exception);
            }

            // A response without errors may still carry no License; that case is treated as a
            // failure and is not cached.
            if (getLicenseResponse.License is null)
            {
                throw new LicenseException("No license found");
            }

            if (!getLicenseResponse.License.IsValid)
            {
                throw new LicenseException(getLicenseResponse.License.ErrorMessage ?? "Invalid license");
            }

            // CacheTtl is read as minutes, so 30 becomes a 30-minute TimeSpan; a null CacheTtl
            // passes null to the cache.
            _licenseKeyCache.Set(licenseKey,
                getLicenseResponse.CacheTtl is null ? null : TimeSpan.FromMinutes(getLicenseResponse.CacheTtl.Value));
        }

        /// <summary>
        /// Returned usages list cached hits first and then newly fetched ones, not the order of
        /// usageData.
        /// </summary>
        public async Task<CheckFeatureUsagesResponse> CheckFeatureUsagesAsync(string licenseKey,
            Dictionary<string, object> usageData,
            bool useTls12 = false,
            params string[] subKeys)
        {
            var cachedFeatureUsages = new List<FeatureUsage>();
            var newFeatures = new List<KeyValuePair<string, object>>();

            // subKeys are folded into one sub-key, so cached usages are scoped by license key plus
            // that sub-key.
            var subKey = _featureCache.BuildSubKey(subKeys);

            // Each feature is looked up by license key, sub-key and feature code; misses are
            // queued for a single batched API call.
            foreach (var feature in usageData)
            {
                var featureUsage = _featureCache.GetFeatureUsage(licenseKey, subKey, feature.Key);
                if (featureUsage is null)
                {
                    newFeatures.Add(feature);
                    continue;
                }

                cachedFeatureUsages.Add(featureUsage);
            }

            if (newFeatures.Count > 0)
            {
                UsageData dataToSend = UsageData.Create();
                foreach (var feature in newFeatures)
                {
                    dataToSend.AddData(feature.Key, feature.Value);
                }

                CheckFeatureUsagesResponse newFeaturesResponse = await _licenseWebApi
                    .CheckFeatureUsagesAsync(licenseKey, dataToSend, useTls12)
                    .ConfigureAwait(false);

                // On failure nothing is cached, and the result keeps the cached hits along with
                // the API error and exception.
                if (!newFeaturesResponse.IsValid)
                {
                    return new CheckFeatureUsagesResponse
                    {
                        FeatureUsages = cachedFeatureUsages,
                        ErrorMessage = newFeaturesResponse.ErrorMessage,
                        Exception = newFeaturesResponse.Exception,
                    };
                }
                else
                {
                    var fetchedFeaturesToBeCached = new List<FeatureUsage>();

                    foreach (var feature in newFeatures)
                    {
                        // Matches codes case-insensitively. A feature the server omitted gets a
                        // placeholder that is cached too: requesting "seats" with no match yields
                        // Code and Name both "seats".
                        var featureUsage = newFeaturesResponse.FeatureUsages
                            .FirstOrDefault(x =>
                                string.Equals(x.Feature.Code, feature.Key, StringComparison.OrdinalIgnoreCase))
                            ?? new FeatureUsage
                            {
                                Feature = new Feature { Code = feature.Key, Name = feature.Key },
                            };
                        fetchedFeaturesToBeCached.Add(featureUsage);
                    }

                    if (fetchedFeaturesToBeCached.Count > 0)
                    {
                        _featureCache.Set(licenseKey, subKey, fetchedFeaturesToBeCached);
                    }

                    cachedFeatureUsages.AddRange(fetchedFeaturesToBeCached);
                }
            }

            // The overall message is the first non-empty per-feature message, whether cached or
            // fresh, and is empty when no feature has one.
            return new CheckFeatureUsagesResponse
            {
                FeatureUsages = cachedFeatureUsages,
                ErrorMessage = cachedFeatureUsages.FirstOrDefault(x => !string.IsNullOrEmpty(x.ErrorMessage))
                    ?.ErrorMessage ?? string.Empty,
            };
        }

        /// <summary>
        /// Throws LicenseException when the combined check is not valid, attaching the captured
        /// exception when there is one.
        /// </summary>
        public async Task EnsureFeatureUsagesAsync(
            string licenseKey,
            Dictionary<string, object> usageData,
            bool useTls12 = false,
            params string[] subKeys)
        {
            CheckFeatureUsagesResponse checkFeatureUsagesResponse = await CheckFeatureUsagesAsync(licenseKey, usageData,
                    useTls12, subKeys)
                .ConfigureAwait(false);

            if (checkFeatureUsagesResponse.IsValid)
            {
                return;
            }

            if (checkFeatureUsagesResponse.Exception is null)
            {
                throw new LicenseException(checkFeatureUsagesResponse.ErrorMessage);
            }

            throw new LicenseException(checkFeatureUsagesResponse.ErrorMessage, checkFeatureUsagesResponse.Exception);
        }

        /// <summary>
        /// Reports usage directly and touches neither cache.
        /// </summary>
        public Task ReportUsagesAsync(string licenseKey, Dictionary<string, object> usageData, bool useTls12 = false)
        {
            return _licenseWebApi.ReportUsagesAsync(licenseKey, usageData, useTls12);
        }

        public async Task<UpdateRuleResponse> UpdateRuleAsync(string licenseKey, string featureCode, object value,
            bool useTls12 = false)
        {
            UpdateRuleResponse response =
                await _licenseWebApi.UpdateRuleAsync(licenseKey, featureCode, value, useTls12);

            if (response.IsValid)
            {
                // Eviction happens only after a successful update and targets cached usages for
                // this license key and feature code.
                _featureCache.RemoveByLicenseKey(licenseKey, featureCode);
            }

            return response;
        }
    }
}
