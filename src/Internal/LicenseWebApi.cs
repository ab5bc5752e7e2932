/*
 * Sends each licensing call as a JSON HTTP request to the service's base address and turns every
 * outcome into a response object instead of throwing. The public methods only pick the HTTP
 * method, path, body and an error factory. SendAsync then resolves the base address from the TLS
 * 1.2 flag, posts the serialized body with a client it disposes after the call, and deserializes a
 * successful reply into the response type. A failing status or any thrown exception goes through
 * the factory, so callers read ErrorMessage and Exception rather than catching.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace Dorvatix.Licensing.Internal;

internal class LicenseWebApi
{
    public Task<GetLicenseResponse> GetLicenseAsync(string licenseKey, bool useTls12)
    {
        // Same request without additional data, so AdditionalData is serialized as null.
        return GetLicenseAsync(licenseKey, null, useTls12);
    }

    public Task<GetLicenseResponse> GetLicenseAsync(string licenseKey, Dictionary<string, object>? additionalData,
        bool useTls12)
    {
        return SendAsync(HttpMethod.Post, "api/licenses",
            new GetLicenseRequest { LicenseKey = licenseKey, AdditionalData = additionalData }, useTls12,
            (message, exception) => new GetLicenseResponse { ErrorMessage = message, Exception = exception });
    }

    public Task<CheckFeatureUsagesResponse> CheckFeatureUsagesAsync(string licenseKey, UsageData usageData,
        bool useTls12)
    {
        // The key is escaped into the query string, and the usage data is copied into a plain
        // Dictionary that becomes the FeatureUsages member of the body.
        return SendAsync(HttpMethod.Post,
            $"api/licenses/feature-usages?licenseKey={Uri.EscapeDataString(licenseKey)}",
            new CheckFeatureUsagesRequest { FeatureUsages = new Dictionary<string, object>(usageData!) }, useTls12,
            (message, exception) => new CheckFeatureUsagesResponse { ErrorMessage = message, Exception = exception });
    }

    public Task<ReportUsageResponse> ReportUsagesAsync(string licenseKey, Dictionary<string, object> usageData,
        bool useTls12)
    {
        // Unlike the feature-usage check, the usage dictionary itself is the whole JSON body, with
        // no wrapping object.
        return SendAsync(HttpMethod.Post, $"api/licenses/usages?licenseKey={Uri.EscapeDataString(licenseKey)}",
            usageData, useTls12,
            (message, exception) => new ReportUsageResponse { ErrorMessage = message, Exception = exception });
    }

    public Task<UpdateRuleResponse> UpdateRuleAsync(string licenseKey, string featureCode, object value,
        bool useTls12)
    {
        // Both the feature code in the path and the key in the query are escaped; the bare value
        // is the body, so 10 is sent as 10.
        return SendAsync(HttpMethod.Put,
            $"api/licenses/rules/{Uri.EscapeDataString(featureCode)}?licenseKey={Uri.EscapeDataString(licenseKey)}",
            value, useTls12,
            (message, exception) => new UpdateRuleResponse { ErrorMessage = message, Exception = exception });
    }

    private static async Task<TResponse> SendAsync<TResponse>(HttpMethod method, string path, object body,
        bool useTls12, Func<string, Exception?, TResponse> createError)
        where TResponse : new()
    {
        try
        {
            using HttpClient httpClient = HttpClientFactory.Create();
            using var request = new HttpRequestMessage(method, new Uri(LicenseApiUrl.GetApiBaseUri(useTls12), path))
            {
                Content = new StringContent(JsonSerializer.Serialize(body), Encoding.UTF8, "application/json"),
            };
            using HttpResponseMessage response = await httpClient.SendAsync(request).ConfigureAwait(false);
            string json = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

            if (response.IsSuccessStatusCode)
            {
                // An empty or whitespace success body gives a default TResponse, which is why the
                // new() constraint is needed.
                return string.IsNullOrWhiteSpace(json) ? new TResponse() : JsonSerializer.Deserialize<TResponse>(json)!;
            }

            // A problem body supplies the status and title, and each missing part falls back to
            // the HTTP status code or reason phrase. For example, a 404 with title "No license
            // with the key 'k'." gives "404 No license with the key 'k'.", with no exception
            // attached.
            ErrorResponse? error = string.IsNullOrWhiteSpace(json) ? null : JsonSerializer.Deserialize<ErrorResponse>(json);
            return createError($"{error?.Status ?? (int)response.StatusCode} {error?.Title ?? response.ReasonPhrase}",
                null);
        }
        catch (Exception exception)
        {
            // Connection, TLS and JSON errors all end here, including a failure to parse the error
            // body; the exception's own message becomes ErrorMessage and the exception is kept.
            return createError(exception.Message, exception);
        }
    }
}
