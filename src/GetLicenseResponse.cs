/*
 * Result of a license lookup; it counts as valid when ErrorMessage is null or empty, even without
 * a License.
 */
namespace Dorvatix.Licensing;

public class GetLicenseResponse
{
	public License? License { get; init; }

	public Exception? Exception { get; init; }

	public string ErrorMessage { get; init; } = string.Empty;

	public bool IsValid =>
		string.IsNullOrEmpty(ErrorMessage);

	public int? CacheTtl { get; init; }
}
