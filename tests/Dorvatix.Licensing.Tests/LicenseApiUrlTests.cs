/*
 * Checks that, with no ApiBaseUri override, the host depends on the TLS 1.2 flag, and that
 * LicenseOptions.Test switches to the integration hosts.
 */
namespace Dorvatix.Licensing.Tests;

public class LicenseApiUrlTests
{
	[Fact]
	public void PicksTheTestOrLiveAddressAndTheHostByTheTls12Flag()
	{
		// The override must be cleared for the built-in hosts to be chosen.
		LicenseOptions.ApiBaseUri = null;
		try
		{
			Assert.Equal("service-a.example", LicenseApiUrl.GetApiBaseUri(false).Host);
			Assert.Equal("service-b.example", LicenseApiUrl.GetApiBaseUri(true).Host);

			LicenseOptions.Test = true;
			Assert.Equal("integration.service-a.example", LicenseApiUrl.GetApiBaseUri(false).Host);
			Assert.Equal("integration.service-b.example", LicenseApiUrl.GetApiBaseUri(true).Host);
		}
		finally
		{
			// Reset so later tests in the process see the live hosts.
			LicenseOptions.Test = false;
		}
	}
}
