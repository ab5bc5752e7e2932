/*
 * Record holding a feature's rule value, type label, used and remaining figures, validity and
 * optional extra data.
 */
using System.Collections.Generic;

namespace Dorvatix.Licensing;

public record Rule
{
    public object? Value { get; init; }
    public string ValueType { get; init; } = string.Empty;
    public object? Used { get; init; }
    public object? Remaining { get; init; }
    public bool IsValid { get; init; }
    public Feature Feature { get; init; } = new();
    public Dictionary<string, object>? AdditionalData { get; init; }
}
