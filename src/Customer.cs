/*
 * Identifies a customer by key and name, both empty rather than null by default.
 */
namespace Dorvatix.Licensing;

public record Customer
{
	public string Key { get; init; }

	public string Name { get; init; }

	public Customer()
	{
		Key = string.Empty;
		Name = string.Empty;
	}
}
