/*
 * Process-wide switches for the library; Test selects the test address, ApiBaseUri, when set,
 * replaces every address.
 */
namespace Dorvatix.Licensing;

public static class LicenseOptions
{
	public static bool AllowUntrustedSslCertificates { get; set; } = false;
	public static bool Test { get; set; } = false;
	public static Uri? ApiBaseUri { get; set; }
}
