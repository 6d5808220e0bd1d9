/*
 * Tests of the rules the presenters and adapters rest on: an agent handles one message at a time,
 * in order, on its scheduler, and hands a handler's exception to its error handler; the
 * registrator routes by type; the coordinator runs scenarios one after another; a single-message
 * channel takes one reply; the bus sends a command to its one handler and an event to everyone.
 */
using System.Collections.Concurrent;
using AgentModel;
using AgentModel.Contract;
using AgentModel.Implementations;
using MessageBus;
using Xunit;

namespace BrariTix.Infrastructure.Tests;

public sealed class AgentModelTests
{
    /// <summary>
    /// Every wait on an agent's completion or on a signalled task is bounded by this, so a hang
    /// fails the test instead of blocking the run.
    /// </summary>
    private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(10);

    /// <summary>
    /// The xUnit test context's token, passed to delays and waits so they stop when the run is
    /// cancelled.
    /// </summary>
    private static CancellationToken Ct => TestContext.Current.CancellationToken;

    [Fact]
    public async Task Agent_handles_one_message_at_a_time_in_order_on_its_scheduler()
    {
        // The exclusive scheduler of a ConcurrentExclusiveSchedulerPair runs one task at a time,
        // and the handler compares TaskScheduler.Current with it after its await, so a
        // continuation that resumed elsewhere would clear onScheduler.
        var scheduler = new ConcurrentExclusiveSchedulerPair().ExclusiveScheduler;
        var handled = new List<int>();
        var running = 0;
        var overlapped = false;
        var onScheduler = true;
        var agent = Agent.Start<int>("ordered", async number =>
        {
            // running counts handlers in progress, so a value above 1 right after the increment
            // means two messages overlapped; the delay of number % 3 ms (0, 1 or 2) varies how
            // long each takes, so out-of-order finishing would show up in handled.
            overlapped |= Interlocked.Increment(ref running) > 1;
            await Task.Delay(number % 3, Ct);
            onScheduler &= TaskScheduler.Current == scheduler;
            handled.Add(number);
            Interlocked.Decrement(ref running);
        }, taskScheduler: scheduler);

        foreach (var number in Enumerable.Range(1, 30))
        {
            await agent.Send(number);
        }
        // The assertions rely on the completion task ending only after every one of the 30 queued
        // messages has been handled, otherwise handled would come up short.
        await agent.Stop().CompletionTask.WaitAsync(Timeout, Ct);

        // handled is a plain List, shared without locking, which holds only because the test
        // itself requires the handler calls not to overlap.
        Assert.Equal(Enumerable.Range(1, 30), handled);
        Assert.False(overlapped);
        Assert.True(onScheduler);
    }

    [Fact]
    public async Task Handler_exception_goes_to_the_error_handler_and_the_agent_keeps_running()
    {
        var errors = new ConcurrentQueue<Exception>();
        var handled = new ConcurrentQueue<string>();
        // The "bad" message throws from the handler call itself, before any task is returned, so
        // this checks that a synchronous throw also reaches the error handler.
        var agent = Agent.Start("failing", message =>
            message is "bad" ? throw new InvalidOperationException("bad") : Task.Run(() => handled.Enqueue((string)message), Ct),
            error =>
            {
                errors.Enqueue(error);
                return Task.CompletedTask;
            });

        await agent.Send("bad");
        await agent.Send("good");
        await agent.Stop().CompletionTask.WaitAsync(Timeout, Ct);

        Assert.Equal("bad", Assert.Single(errors).Message);
        // "good" being handled shows the agent went on to the next message after the failure.
        Assert.Equal(["good"], handled);
    }

    private interface IShape;

    private sealed class Circle : IShape;

    private sealed class Square : IShape;

    [Fact]
    public async Task Registrator_routes_by_exact_type_then_by_base_type_and_rejects_unknown_types()
    {
        var calls = new List<string>();
        var registrator = new MessageRegistrator("shapes");
        // This lambda returns nothing while the Circle one returns a Task, so both registration
        // forms are exercised.
        registrator.RegisterHandler<IShape>(shape => calls.Add("shape"));
        registrator.RegisterHandler<Circle>(circle =>
        {
            calls.Add("circle");
            return Task.CompletedTask;
        });

        await registrator.Handle(new Circle());
        await registrator.Handle(new Square());

        // A Circle matches both registrations, yet only "circle" is recorded for it, so the exact
        // type wins; Square has no handler of its own and falls back to IShape.
        Assert.Equal(["circle", "shape"], calls);
        // A string implements none of the registered types, so Handle throws.
        await Assert.ThrowsAsync<UnhandledMessageException>(() => registrator.Handle("text"));
    }

    [Fact]
    public async Task Forward_starts_the_next_scenario_only_after_the_running_one_completes_its_header()
    {
        // The dispatcher takes an agent for its errors; this one discards them.
        var errorHandler = Agent.Start<Exception>("errors", _ => Task.CompletedTask);
        var dispatcher = new MessageDispatcherWithConfirmation(errorHandler);
        var firstStarted = new TaskCompletionSource<AgentModel.Messages.CompletionHeader>();
        var secondStarted = new TaskCompletionSource();

        await dispatcher.Forward(header =>
        {
            firstStarted.SetResult(header);
            return Task.CompletedTask;
        });
        await dispatcher.Forward(_ =>
        {
            secondStarted.SetResult();
            return Task.CompletedTask;
        }, [Guid.NewGuid()]);

        var firstHeader = await firstStarted.Task.WaitAsync(Timeout, Ct);
        // The 100 ms pause gives the second scenario a chance to start too early; its task still
        // being open shows it waits on the first header.
        await Task.Delay(100, Ct);
        Assert.False(secondStarted.Task.IsCompleted);

        // Completing the first scenario's header is what lets the second one start.
        firstHeader.Complete();
        await secondStarted.Task.WaitAsync(Timeout, Ct);
    }

    [Fact]
    public async Task Single_message_channel_takes_only_the_first_reply()
    {
        var replies = new ConcurrentQueue<int>();
        var returnAddress = new ReturnAddress();
        var header = returnAddress.CreateHeader(returnAddress.CreateSingleMessageChannel<int>(reply =>
        {
            replies.Enqueue(reply);
            return Task.CompletedTask;
        }));

        // Both sends must finish within the timeout, even the second, whose value never reaches
        // replies.
        await header.ResultChannel!.Send(1).WaitAsync(Timeout, Ct);
        await header.ResultChannel!.Send(2).WaitAsync(Timeout, Ct);

        Assert.Equal([1], replies);
    }

    private sealed class Ping : Command;

    private sealed class Unhandled : Command;

    private sealed record Changed(string What);

    /// <summary>
    /// Records what it receives; Ping is registered only when asked, so two instances can share a
    /// bus without both claiming the command, and a Changed event saying "boom" throws to reach
    /// UnhandledError.
    /// </summary>
    private sealed class EndPoint : MessageEndPoint
    {
        public ConcurrentQueue<object> Received { get; } = new();

        public ConcurrentQueue<Exception> Errors { get; } = new();

        public EndPoint(bool handlesPing)
        {
            if (handlesPing)
            {
                RegisterCommandHandler<Ping>(ping => Receive(ping));
            }
            RegisterEventHandler<Changed>(changed => changed.What == "boom"
                ? throw new InvalidOperationException()
                : Receive(changed));
        }

        private Task Receive(object message)
        {
            Received.Enqueue(message);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Collects the exceptions of this end point's handlers so the test can count them.
        /// </summary>
        public override Task UnhandledError(Exception exception)
        {
            Errors.Enqueue(exception);
            return Task.CompletedTask;
        }
    }

    [Fact]
    public async Task Bus_sends_a_command_to_its_one_handler_and_an_event_to_every_endpoint()
    {
        var bus = new InProcessMessageBus();
        var commandHandler = new EndPoint(handlesPing: true);
        var listener = new EndPoint(handlesPing: false);
        bus.Connect(commandHandler);
        bus.Connect(listener);

        await bus.Send(new Ping());
        await bus.Send(new Changed("name"));
        await bus.Send(new Changed("boom"));

        // commandHandler received the Ping and the "name" event; the "boom" event threw in both
        // end points, so neither recorded it and listener logged one error.
        Assert.Equal(2, commandHandler.Received.Count);
        Assert.IsType<Changed>(Assert.Single(listener.Received));
        Assert.Single(listener.Errors);
        // A second end point that handles Ping clashes with the one already connected, and a
        // command nobody handles makes Send throw.
        Assert.Throws<InvalidOperationException>(() => bus.Connect(new EndPoint(handlesPing: true)));
        await Assert.ThrowsAsync<InvalidOperationException>(() => bus.Send(new Unhandled()));
    }
}
