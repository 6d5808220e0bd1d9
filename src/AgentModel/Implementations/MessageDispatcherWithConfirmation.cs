/*
 * The user-scenario coordinator. Scenarios queue on one agent: each gets a fresh CompletionHeader,
 * and the next starts only after that header is completed. A scenario that throws completes its
 * header at once and its exception goes to the error handler. Every scenario waits for the one
 * before it, whatever components it touches.
 */
using System.Collections.Immutable;
using AgentModel.Contract;
using AgentModel.Messages;

namespace AgentModel.Implementations;

public sealed class MessageDispatcherWithConfirmation : IMessageDispatcherWithConfirmation
{
    private readonly IAgent<Func<CompletionHeader, Task>> _self;

    public MessageDispatcherWithConfirmation(IAgent<Exception> errorHandler, TaskScheduler? scheduler = null)
    {
        _self = Agent.Start<Func<CompletionHeader, Task>>(nameof(MessageDispatcherWithConfirmation),
                                                          Run,
                                                          errorHandler.Send,
                                                          taskScheduler: scheduler);
    }

    public Task Forward(Func<CompletionHeader, Task> scenario, ImmutableArray<Guid> touchedComponentIds = default)
    {
        ArgumentNullException.ThrowIfNull(scenario);
        return _self.Send(scenario);
    }

    private static async Task Run(Func<CompletionHeader, Task> scenario)
    {
        var header = new CompletionHeader();
        try
        {
            await scenario(header);
        }
        catch
        {
            header.Complete();
            throw;
        }

        await header.Completion;
    }
}
