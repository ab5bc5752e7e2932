/*
 * Request payload pairing a license key, empty by default, with optional extra data.
 */
using System.Collections.Generic;

namespace Dorvatix.Licensing.Internal;

internal class GetLicenseRequest
{
    public string LicenseKey { get; init; } = string.Empty;
    public Dictionary<string, object>? AdditionalData { get; init; }
}
