/*
 * Whether the command worked.
 */
namespace OnlineMode.Messages.CommandResults;

/// <summary>
/// Sent back through the channel in StepOutCommand's header; IsFailure is set once in the
/// constructor.
/// </summary>
public sealed class StepOutResult
{
    public StepOutResult(bool isFailure)
    {
        IsFailure = isFailure;
    }

    public bool IsFailure { get; }
}
