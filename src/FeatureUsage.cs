/*
 * One feature's usage result, with an untyped value, used and remaining amounts, the feature and
 * its validity; ValueType and Feature are never null by default.
 */
namespace Dorvatix.Licensing;

public record FeatureUsage
{
	public object? Value { get; init; }
	public string ValueType { get; init; }
	public object? Used { get; init; }
	public object? Remaining { get; init; }
	public Feature Feature { get; init; }
	public bool IsValid { get; init; }
	public string? ErrorMessage { get; init; }

	public FeatureUsage()
	{
		ValueType = string.Empty;
		Feature = new();
	}
}
