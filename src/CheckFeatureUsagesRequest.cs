/*
 * Carries the feature usages to check, keyed by string with untyped values.
 */
namespace Dorvatix.Licensing;

public record CheckFeatureUsagesRequest
{
	public Dictionary<string, object> FeatureUsages { get; init; } = new();
}
