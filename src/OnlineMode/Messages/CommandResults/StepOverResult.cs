/*
 * Whether the command worked.
 */
namespace OnlineMode.Messages.CommandResults;

/// <summary>
/// Sent back through the channel in StepOverCommand's header; IsFailure is set once in the
/// constructor.
/// </summary>
public sealed class StepOverResult
{
    public StepOverResult(bool isFailure)
    {
        IsFailure = isFailure;
    }

    public bool IsFailure { get; }
}
