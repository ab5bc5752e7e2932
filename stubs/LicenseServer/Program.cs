/*
 * Stand-in for the licensing service, which cannot be had here. It always refuses: it holds no key,
 * grants nothing, and answers each request with a problem computed from what was sent. It serves
 * HTTPS with a self-signed certificate made at start, so callers must allow untrusted certificates.
 */
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text.Json;

LicenseServer.Build(args).Run();

public static class LicenseServer
{
	public static WebApplication Build(string[] args)
	{
		var builder = WebApplication.CreateBuilder(args);
		builder.WebHost.ConfigureKestrel(kestrel => kestrel.ConfigureHttpsDefaults(https => https.ServerCertificate = CreateCertificate()));
		builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
		var app = builder.Build();

		app.MapPost("api/licenses", (LicenseQuery query) => Refuse("look up", query.LicenseKey, query.AdditionalData));
		app.MapPost("api/licenses/feature-usages", (string? licenseKey, FeatureUsagesQuery query) => Refuse("check feature usages", licenseKey, query.FeatureUsages));
		app.MapPost("api/licenses/usages", (string? licenseKey, JsonElement usages) => Refuse("report usages", licenseKey, usages));
		app.MapPut("api/licenses/rules/{featureCode}", (string? licenseKey, string featureCode, JsonElement value) => Refuse($"update rule {featureCode}", licenseKey, value));
		return app;
	}

	private static IResult Refuse(string job, string? key, JsonElement? data)
	{
		Console.WriteLine($"refused {job} for key '{key}' with {data?.GetRawText() ?? "no data"}");
		return string.IsNullOrEmpty(key)
			? Results.Problem(title: "The license key is missing.", statusCode: StatusCodes.Status400BadRequest)
			: Results.Problem(title: $"No license with the key '{key}'.", statusCode: StatusCodes.Status404NotFound);
	}

	private static X509Certificate2 CreateCertificate()
	{
		using var rsa = RSA.Create(2048);
		var request = new CertificateRequest("CN=localhost", rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
		using var certificate = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(1));
		return X509CertificateLoader.LoadPkcs12(certificate.Export(X509ContentType.Pfx), null);
	}

	private record LicenseQuery(string? LicenseKey, JsonElement? AdditionalData);

	private record FeatureUsagesQuery(JsonElement? FeatureUsages);
}
