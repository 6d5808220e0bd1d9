/*
 * The mailbox behind every agent that Agent.Start and Agent.StartSync create. Messages wait in one
 * queue, and a single loop hands them to the handler one at a time, in the order they were queued,
 * on the TaskScheduler given at start (the default scheduler when none is given). A handler's
 * exception goes to the error handler and the loop goes on with the next message. Messages queued
 * after Stop are dropped.
 */
using System.Diagnostics;
using System.Threading.Channels;
using AgentModel.Contract;

namespace AgentModel;

internal sealed class Mailbox<TMessage> : IAgent<TMessage>, IAgent, ISyncAgent<TMessage>, ISyncAgent
{
    private readonly Channel<TMessage> _queue =
        Channel.CreateUnbounded<TMessage>(new UnboundedChannelOptions { SingleReader = true });
    private readonly Func<TMessage, Task> _handler;
    private readonly Func<Exception, Task>? _errorHandler;
    private readonly Func<LogMessage, Task>? _logHandler;
    private readonly bool _traceMessages;
    private readonly Task _completion;

    public Mailbox(string? name,
                   Func<TMessage, Task> handler,
                   Func<Exception, Task>? errorHandler,
                   Func<LogMessage, Task>? logHandler,
                   TaskScheduler? scheduler,
                   bool traceMessages)
    {
        ArgumentNullException.ThrowIfNull(handler);
        Name = name;
        _handler = handler;
        _errorHandler = errorHandler;
        _logHandler = logHandler;
        _traceMessages = traceMessages;
        // The loop starts on the scheduler, and its awaits resume there, so every handler runs on
        // it (on the UI thread when the scheduler wraps the UI synchronization context).
        _completion = Task.Factory.StartNew(Run,
                                            CancellationToken.None,
                                            TaskCreationOptions.DenyChildAttach,
                                            scheduler ?? TaskScheduler.Default).Unwrap();
    }

    public string? Name { get; }

    public Task Send(TMessage message)
    {
        Post(message);
        return Task.CompletedTask;
    }

    Task IAgent.Send(object message) => Send((TMessage)message);

    public void Post(TMessage message) => _queue.Writer.TryWrite(message);

    void ISyncAgent.Post(object message) => Post((TMessage)message);

    public StopWaiting Stop()
    {
        _queue.Writer.TryComplete();
        return new StopWaiting(_completion);
    }

    private async Task Run()
    {
        while (await _queue.Reader.WaitToReadAsync())
        {
            while (_queue.Reader.TryRead(out var message))
            {
                await HandleOne(message);
            }
        }
    }

    private async Task HandleOne(TMessage message)
    {
        if (_traceMessages && _logHandler is not null)
        {
            await Guarded(() => _logHandler(new LogMessage("{Agent} handles {MessageType}",
                                                           Name,
                                                           message?.GetType().Name)));
        }

        await Guarded(() => _handler(message));
    }

    private async Task Guarded(Func<Task> action)
    {
        try
        {
            await action();
        }
        catch (Exception exception)
        {
            await Report(exception);
        }
    }

    private async Task Report(Exception exception)
    {
        if (_errorHandler is null)
        {
            Trace.TraceError("Agent {0}: {1}", Name, exception);
            return;
        }

        try
        {
            await _errorHandler(exception);
        }
        catch (Exception reportFailure)
        {
            Trace.TraceError("Agent {0} could not report {1}: {2}", Name, exception, reportFailure);
        }
    }
}
