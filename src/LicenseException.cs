/*
 * Exception for licensing failures, with the three usual constructors.
 */
namespace Dorvatix.Licensing;

public class LicenseException : Exception
{
	public LicenseException()
	{
	}

	public LicenseException(string message) : base(message)
	{
	}

	public LicenseException(string message, Exception innerException) : base(message, innerException)
	{
	}
}
