/*
 * Describes a feature by code and name, with its measurement and period types; both strings
 * default to empty.
 */
namespace Dorvatix.Licensing;

public record Feature
{
	public string Code { get; init; }

	public string Name { get; init; }

	public MeasurementType MeasurementType { get; init; }

	public PeriodType PeriodType { get; init; }

	public Feature()
	{
		Code = string.Empty;
		Name = string.Empty;
	}
}
