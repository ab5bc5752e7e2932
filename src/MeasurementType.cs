/*
 * How a feature's usage is measured: not at all, as on or off, or as a quantity.
 */
namespace Dorvatix.Licensing;

public enum MeasurementType
{
	None,
	Boolean,
	Quantity,
}
