/*
 * The period over which a feature's usage is counted, if any.
 */
namespace Dorvatix.Licensing;

public enum PeriodType
{
	None,
	Day,
	Week,
	Month,
	Year,
}
