/*
 * Product record with a name and a code, both defaulting to empty.
 */
namespace Dorvatix.Licensing;

public record Product
{
    public string Name { get; init; } = string.Empty;
    public string Code { get; init; } = string.Empty;
}
