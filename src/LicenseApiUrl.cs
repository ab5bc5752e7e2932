/*
 * Picks the service base address, test or live by LicenseOptions.Test, and one of two hosts by the
 * TLS 1.2 flag, unless LicenseOptions.ApiBaseUri is set.
 */
namespace Dorvatix.Licensing;

public static class LicenseApiUrl
{
	private static Uri? _uri;
	private static Uri? _testUri;

	public static Uri GetApiBaseUri(bool useTls12 = false)
	{
		if (LicenseOptions.ApiBaseUri is not null)
			return LicenseOptions.ApiBaseUri;

		if (LicenseOptions.Test)
			return _testUri ??= new Uri(useTls12 ? "https://integration.service-b.example" : "https://integration.service-a.example");

		return _uri ??= new Uri(useTls12 ? "https://service-b.example" : "https://service-a.example");
	}
}
