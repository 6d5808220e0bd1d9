/*
 * Whether the command worked.
 */
namespace OnlineMode.Messages.CommandResults;

/// <summary>
/// Sent back through the channel in WriteAllPreparedValuesCommand's header; with no Handle method,
/// receivers branch on IsFailure themselves.
/// </summary>
public sealed class WriteAllPreparedValuesResult
{
    public WriteAllPreparedValuesResult(bool isFailure)
    {
        IsFailure = isFailure;
    }

    public bool IsFailure { get; }
}
