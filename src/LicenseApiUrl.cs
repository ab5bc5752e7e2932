/*
 * Picks the service base address, test or live by LicenseOptions.Test, and one of two hosts by the
 * TLS 1.2 flag, unless LicenseOptions.ApiBaseUri is set.
 */
namespace Dorvatix.Licensing;

public static class LicenseApiUrl
{
	private static Uri? _uri;
	private static Uri? _tls12Uri;
	private static Uri? _testUri;
	private static Uri? _testTls12Uri;

	public static Uri GetApiBaseUri(bool useTls12 = false)
	{
		if (LicenseOptions.ApiBaseUri is not null)
			return LicenseOptions.ApiBaseUri;

		if (LicenseOptions.Test)
			return useTls12 ? (_testTls12Uri ??= new Uri("https://integration.service-b.example")) : (_testUri ??= new Uri("https://integration.service-a.example"));

		return useTls12 ? (_tls12Uri ??= new Uri("https://service-b.example")) : (_uri ??= new Uri("https://service-a.example"));
	}
}
