/*
 * Result of a rule update; IsValid depends only on ErrorMessage being null or empty.
 */
using System;

namespace Dorvatix.Licensing;

public record UpdateRuleResponse
{
    public License? License { get; init; }
    public bool IsValid => string.IsNullOrEmpty(ErrorMessage);
    public string ErrorMessage { get; init; } = string.Empty;
    public Exception? Exception { get; init; }
    public int? CacheTtl { get; init; }
}
