/*
 * The program's cancellation agent. Long operations take Token when they start; Cancel cancels
 * that token and hands out a fresh one for the next operation.
 */
using AgentModel.Contract;

namespace AgentModel.Implementations;

public sealed class CancellationAgent : ICancellationAgent
{
    private CancellationTokenSource _source = new();

    public CancellationToken Token => Volatile.Read(ref _source).Token;

    public Task Cancel()
    {
        Interlocked.Exchange(ref _source, new CancellationTokenSource()).Cancel();
        return Task.CompletedTask;
    }
}
