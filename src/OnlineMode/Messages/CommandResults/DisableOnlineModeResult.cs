/*
 * Whether leaving online mode worked; Handle runs the matching branch.
 */
namespace OnlineMode.Messages.CommandResults;

public sealed class DisableOnlineModeResult
{
    public DisableOnlineModeResult(bool isFailure)
    {
        IsFailure = isFailure;
    }

    public bool IsFailure { get; }

    public Task Handle(Func<Task> onSuccess, Func<Task> onFailure) => IsFailure ? onFailure() : onSuccess();
}
