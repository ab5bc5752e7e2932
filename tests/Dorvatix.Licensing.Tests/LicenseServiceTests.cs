/*
 * Runs LicenseService against a local LicenseServer over HTTPS and checks how refusals and
 * failures surface. Look-up, check and rule calls return IsValid false with a "status title"
 * message, the Ensure calls throw LicenseException carrying it, and reporting completes despite
 * the 404. StandIn starts one server per test class, and each test's constructor points
 * LicenseOptions at it.
 */
using System.Net;
using System.Net.Sockets;
using Microsoft.AspNetCore.Builder;

// LicenseOptions is process-wide, so no two tests may run at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Dorvatix.Licensing.Tests;

public sealed class StandIn : IAsyncLifetime
{
	/// <summary>
	/// Port 0 lets the system pick a free port; Address reads the bound URL, so it is only
	/// meaningful after InitializeAsync has started the app.
	/// </summary>
	private readonly WebApplication _app = LicenseServer.Build(["--urls", "https://127.0.0.1:0"]);

	public Uri Address => new(_app.Urls.First());

	public Task InitializeAsync() => _app.StartAsync();

	public Task DisposeAsync() => _app.DisposeAsync().AsTask();
}

public class LicenseServiceTests : IClassFixture<StandIn>
{
	private readonly LicenseService _service = new();
	private readonly string _key = "key-" + Guid.NewGuid();
	private readonly Dictionary<string, object> _usages = new() { ["seats"] = 3 };

	public LicenseServiceTests(StandIn standIn)
	{
		// Runs before every test, so a test that changes these options leaves the next one
		// unaffected.
		LicenseOptions.ApiBaseUri = standIn.Address;
		LicenseOptions.AllowUntrustedSslCertificates = true;
	}

	/// <summary>
	/// Matches SendAsync's format: the status code, a space, then the problem title the server
	/// builds from the key.
	/// </summary>
	private string Refusal => $"404 No license with the key '{_key}'.";

	[Fact]
	public async Task LookUpIsRefusedWithTheServiceMessage()
	{
		foreach (var response in new[] { await _service.GetLicenseAsync(_key), await _service.GetLicenseAsync(_key, _usages) })
		{
			Assert.False(response.IsValid);
			Assert.Equal(Refusal, response.ErrorMessage);
			Assert.Null(response.Exception);
		}
	}

	[Fact]
	public async Task EnsureValidLicenseThrowsTheRefusal()
	{
		var exception = await Assert.ThrowsAsync<LicenseException>(() => _service.EnsureValidLicenseAsync(_key));
		Assert.Equal(Refusal, exception.Message);
	}

	[Fact]
	public async Task CheckFeatureUsagesIsRefusedWithTheServiceMessage()
	{
		var response = await _service.CheckFeatureUsagesAsync(_key, _usages, false, "site");
		Assert.False(response.IsValid);
		Assert.Equal(Refusal, response.ErrorMessage);
		// On refusal the feature usages come back empty, not null.
		Assert.Empty(response.FeatureUsages);
	}

	[Fact]
	public async Task EnsureFeatureUsagesThrowsTheRefusal()
	{
		var exception = await Assert.ThrowsAsync<LicenseException>(() => _service.EnsureFeatureUsagesAsync(_key, _usages));
		Assert.Equal(Refusal, exception.Message);
	}

	[Fact]
	public async Task ReportUsagesCompletes()
	{
		// Passing only requires no exception, so a refused report does not surface as an error.
		await _service.ReportUsagesAsync(_key, _usages);
	}

	[Fact]
	public async Task UpdateRuleIsRefusedWithTheServiceMessage()
	{
		var response = await _service.UpdateRuleAsync(_key, "seats", 10);
		Assert.False(response.IsValid);
		Assert.Equal(Refusal, response.ErrorMessage);
	}

	[Fact]
	public async Task NoServerGivesTheExceptionAndEnsureValidLicenseWrapsIt()
	{
		// Binding to port 0 and stopping at once yields a port with nothing listening, so the
		// request fails to connect.
		var listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		LicenseOptions.ApiBaseUri = new Uri($"https://127.0.0.1:{((IPEndPoint)listener.LocalEndpoint).Port}");
		listener.Stop();

		var response = await _service.GetLicenseAsync(_key);
		Assert.IsType<HttpRequestException>(response.Exception);
		// The message is the exception's own, as set in SendAsync's catch.
		Assert.Equal(response.Exception.Message, response.ErrorMessage);

		var exception = await Assert.ThrowsAsync<LicenseException>(() => _service.EnsureValidLicenseAsync(_key));
		Assert.IsType<HttpRequestException>(exception.InnerException);
	}

	[Fact]
	public async Task SelfSignedCertificateIsRefusedUnlessUntrustedCertificatesAreAllowed()
	{
		// With untrusted certificates refused, the server's self-signed certificate fails the TLS
		// handshake and surfaces as HttpRequestException.
		LicenseOptions.AllowUntrustedSslCertificates = false;
		Assert.IsType<HttpRequestException>((await _service.GetLicenseAsync(_key)).Exception);

		LicenseOptions.AllowUntrustedSslCertificates = true;
		Assert.Null((await _service.GetLicenseAsync(_key)).Exception);
	}
}
