/*
 * What Stop returns: a handle over the task that ends when the stopped agent has handled every
 * message queued before the stop.
 */
namespace AgentModel.Contract;

public sealed class StopWaiting
{
    public StopWaiting(Task completionTask)
    {
        CompletionTask = completionTask ?? throw new ArgumentNullException(nameof(completionTask));
    }

    public Task CompletionTask { get; }
}
