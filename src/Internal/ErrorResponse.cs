/*
 * Holds an error title and an optional numeric status, both nullable.
 */
namespace Dorvatix.Licensing.Internal;

internal class ErrorResponse
{
    public string? Title { get; set; }
    public int? Status { get; set; }
}
