/*
 * The header a coordinated scenario carries. Whoever finishes the scenario calls Complete, and
 * only then does the dispatcher start the next scenario. Completing twice does nothing more.
 */
namespace AgentModel.Messages;

public sealed class CompletionHeader
{
    private readonly TaskCompletionSource _completion = new(TaskCreationOptions.RunContinuationsAsynchronously);

    public void Complete() => _completion.TrySetResult();

    internal Task Completion => _completion.Task;
}
