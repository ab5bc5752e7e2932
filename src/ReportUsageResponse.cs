/*
 * Outcome of a usage report; success means ErrorMessage is null or empty.
 */
using System;

namespace Dorvatix.Licensing;

internal class ReportUsageResponse
{
    public bool IsValid => string.IsNullOrEmpty(ErrorMessage);
    public string ErrorMessage { get; init; } = string.Empty;
    public Exception? Exception { get; init; }
}
