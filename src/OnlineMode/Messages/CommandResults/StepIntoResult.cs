/*
 * Whether the command worked.
 */
namespace OnlineMode.Messages.CommandResults;

/// <summary>
/// Sent back through the channel in StepIntoCommand's header; IsFailure is set once in the
/// constructor.
/// </summary>
public sealed class StepIntoResult
{
    public StepIntoResult(bool isFailure)
    {
        IsFailure = isFailure;
    }

    public bool IsFailure { get; }
}
