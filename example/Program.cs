/*
 * Runs each LicenseService job once against the service at the given address:
 * dotnet run --project example -- <service address> <license key> [feature=value ...]
 */
using Dorvatix.Licensing;

LicenseOptions.ApiBaseUri = new Uri(args[0]);
// Lets the calls go through when the service's certificate is not trusted on this machine.
LicenseOptions.AllowUntrustedSslCertificates = true;
string licenseKey = args[1];
// Each trailing argument is split at its first '=' only, and a value that parses as a long becomes
// a number. For example, "seats=3" gives seats → 3L and "tier=a=b" gives tier → "a=b". Every
// argument needs an '=', and feature codes must be distinct.
Dictionary<string, object> features = args.Skip(2).Select(pair => pair.Split('=', 2))
	.ToDictionary(pair => pair[0], pair => (object)(long.TryParse(pair[1], out long number) ? number : pair[1]));
var service = new LicenseService();

var license = await service.GetLicenseAsync(licenseKey, features);
Print("look up", license.IsValid, license.ErrorMessage);
await Run("ensure valid", () => service.EnsureValidLicenseAsync(licenseKey));
var usages = await service.CheckFeatureUsagesAsync(licenseKey, features, false, "example");
Print("check feature usages", usages.IsValid, usages.ErrorMessage);
await Run("ensure feature usages", () => service.EnsureFeatureUsagesAsync(licenseKey, features, false, "example"));
await Run("report usages", () => service.ReportUsagesAsync(licenseKey, features));
// Only the first feature gets a rule update, and none does when no features are given.
foreach (var (featureCode, value) in features.Take(1))
{
	var rule = await service.UpdateRuleAsync(licenseKey, featureCode, value);
	Print($"update rule {featureCode}", rule.IsValid, rule.ErrorMessage);
}

static void Print(string job, bool isValid, string errorMessage) =>
	Console.WriteLine($"{job}: {(isValid ? "granted" : "refused, " + errorMessage)}");

// A job that refuses by throwing LicenseException prints its message; any other exception
// propagates and ends the program.
static async Task Run(string job, Func<Task> action)
{
	try
	{
		await action();
		Console.WriteLine($"{job}: completed");
	}
	catch (LicenseException exception)
	{
		Console.WriteLine($"{job}: LicenseException, {exception.Message}");
	}
}
