/*
 * Holds the feature usages returned by a check; a null or empty ErrorMessage means valid.
 */
using System.Text.Json.Serialization;

namespace Dorvatix.Licensing;

public class CheckFeatureUsagesResponse
{
	public List<FeatureUsage> FeatureUsages { get; init; } = new();

	public string ErrorMessage { get; init; } = string.Empty;

	/// <summary>
	/// Left out of JSON serialization.
	/// </summary>
	[JsonIgnore]
	public Exception? Exception { get; init; }

	public bool IsValid =>
		string.IsNullOrEmpty(ErrorMessage);
}
