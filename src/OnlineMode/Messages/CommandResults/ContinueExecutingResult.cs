/*
 * Whether the command worked.
 */
namespace OnlineMode.Messages.CommandResults;

/// <summary>
/// Sent back through the channel in ContinueExecutingCommand's header; unlike
/// DisableOnlineModeResult it has no Handle, so receivers test IsFailure themselves.
/// </summary>
public sealed class ContinueExecutingResult
{
    public ContinueExecutingResult(bool isFailure)
    {
        IsFailure = isFailure;
    }

    public bool IsFailure { get; }
}
