/*
 * Wraps System.Text.Json so that calls through this wrapper share one options instance.
 */
using System.Text.Json;

namespace Dorvatix.Licensing.Internal;

internal static class JsonSerializer
{
    public static string Serialize(object value)
    {
        return System.Text.Json.JsonSerializer.Serialize(value, JsonSettings.JsonSerializerOptions);
    }

    public static TValue? Deserialize<TValue>(string json)
    {
        // Returns null for a JSON null literal and throws JsonException on malformed input.
        return System.Text.Json.JsonSerializer.Deserialize<TValue>(json, JsonSettings.JsonSerializerOptions);
    }
}

internal class JsonSettings
{
    /// <summary>
    /// camelCase naming maps LicenseKey to licenseKey in both directions.
    /// </summary>
    internal static readonly JsonSerializerOptions JsonSerializerOptions = new()
    {
        PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
    };
}
