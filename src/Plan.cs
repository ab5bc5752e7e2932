/*
 * Plan record carrying only a name, empty by default.
 */
namespace Dorvatix.Licensing;

public record Plan
{
    public string Name { get; init; } = string.Empty;
}
