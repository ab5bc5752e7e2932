/*
 * A license with its customer, product, plan and rules; nested parts start non-null and Rules
 * starts empty.
 */
namespace Dorvatix.Licensing;

public record License
{
	public Customer Customer { get; init; }
	public Product Product { get; init; }
	public Plan Plan { get; init; }
	public IEnumerable<Rule> Rules { get; init; }
	public DateTimeOffset? ActiveUntilDate { get; init; }
	public string? ErrorMessage { get; init; }

	/// <summary>
	/// Only a null message is valid; an empty one is not.
	/// </summary>
	public bool IsValid =>
		ErrorMessage == null;

	public License()
	{
		Customer = new();
		Product = new();
		Plan = new();
		Rules = Array.Empty<Rule>();
	}
}
