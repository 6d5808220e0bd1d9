/*
 * The program's return address. A single-message channel runs its handler for the first reply
 * only, on the scheduler given here (the default scheduler when none is given); later replies are
 * ignored. A header wraps a channel so that a command can carry it.
 */
using AgentModel.Contract;
using MessageBus.MessageHeaders;

namespace AgentModel.Implementations;

public sealed class ReturnAddress : IReturnAddress
{
    private readonly TaskScheduler _scheduler;

    public ReturnAddress(TaskScheduler? scheduler = null)
    {
        _scheduler = scheduler ?? TaskScheduler.Default;
    }

    public IResultChannel<TResult> CreateSingleMessageChannel<TResult>(Func<TResult, Task> handler) =>
        new SingleMessageChannel<TResult>(handler, _scheduler);

    public ResultHeader<TResult> CreateHeader<TResult>(IResultChannel<TResult> channel) => new(channel);

    private sealed class SingleMessageChannel<TResult>(Func<TResult, Task> handler, TaskScheduler scheduler)
        : IResultChannel<TResult>
    {
        private int _replied;

        public Task Send(TResult result)
        {
            if (Interlocked.Exchange(ref _replied, 1) == 1)
            {
                return Task.CompletedTask;
            }

            return Task.Factory.StartNew(() => handler(result),
                                         CancellationToken.None,
                                         TaskCreationOptions.DenyChildAttach,
                                         scheduler).Unwrap();
        }
    }
}
