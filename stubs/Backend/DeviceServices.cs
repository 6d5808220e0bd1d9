/*
 * Stand-in for the application back end's device communication and online mode: answers the bus
 * commands for connecting, pausing the polling, entering and leaving online mode, stepping and
 * continuing, unforcing all variables and writing the prepared values, working on the device
 * stand-in. Connecting with a Device setting the device stand-in could not start on reports
 * ConnectionSettingsNotAppliedEvent for the device's connection settings; otherwise it polls the device over
 * loopback once a second and reports DevicePollingStartedEvent, then DeviceConnectedEvent whenever the
 * device's running state changes, StartPollingFailedEvent when it does not answer the first poll, or
 * DeviceConnectionLostEvent when it stops answering after it answered. Online mode reports the device's forced
 * variables, prepared values and breakpoints; the first enabled breakpoint in a program that a task
 * runs suspends that task (DebuggerSuspendedEvent); a step resumes it and it stops again at the
 * next enabled breakpoint one scan later; continue leaves it running.
 */
using DeviceCommunication.Messages.Commands;
using DeviceCommunication.Messages.Events;
using MessageBus;
using OnlineMode.Messages;
using OnlineMode.Messages.CommandResults;
using OnlineMode.Messages.Commands;
using OnlineMode.Messages.Events;
using PluginsBridge.Messages.Commands;
using PluginsBridge.Messages.Events;
using BrariTix.Messages.Commands;

namespace BrariTix.Infrastructure.Stubs.Backend;

internal sealed class DeviceServices : MessageEndPoint, IDisposable
{
    private static readonly TimeSpan ScanTime = TimeSpan.FromSeconds(1);
    private readonly IMessageBus _bus;
    private readonly StandInDevice _device;
    private CancellationTokenSource? _polling;
    private bool _online;
    private int _nextBreakpoint;

    public DeviceServices(IMessageBus bus, StandInDevice device)
    {
        _bus = bus;
        _device = device;
        RegisterCommandHandler<ConnectToDeviceCommand>(_ => Connect());
        RegisterCommandHandler<PauseDevicePollingCommand>(_ => bus.Send(new BreakConnectionStartedEvent()));
        RegisterCommandHandler<EnableOnlineModeCommand>(_ => EnableOnlineMode());
        RegisterCommandHandler<DisableOnlineModeCommand>(c => Reply(c.Header.ResultChannel, new DisableOnlineModeResult(!SetOffline())));
        RegisterCommandHandler<StepIntoCommand>(c => Step(c.Header.ResultChannel, failed => new StepIntoResult(failed), true));
        RegisterCommandHandler<StepOverCommand>(c => Step(c.Header.ResultChannel, failed => new StepOverResult(failed), true));
        RegisterCommandHandler<StepOutCommand>(c => Step(c.Header.ResultChannel, failed => new StepOutResult(failed), true));
        RegisterCommandHandler<ContinueExecutingCommand>(c => Step(c.Header.ResultChannel, failed => new ContinueExecutingResult(failed), false));
        RegisterCommandHandler<UnforceAllVariablesCommand>(_ => UnforceAll());
        RegisterCommandHandler<WriteAllPreparedValuesCommand>(WritePreparedValues);
        device.Loaded += () => _ = Poll(_polling?.Token, once: true);
    }

    /// <summary>Where the debugger stopped: task, program and line; null while nothing is suspended.</summary>
    public (string Task, string Program, int Line)? Suspension { get; private set; }

    public void Disconnect()
    {
        _polling?.Cancel();
        _polling = null;
        SetOffline();
    }

    /// <summary>Forgets every breakpoint and tells how many there were.</summary>
    public int RemoveBreakpoints()
    {
        var count = _device.Breakpoints.Count;
        _device.Breakpoints.Clear();
        return count;
    }

    private async Task Connect()
    {
        Disconnect();
        if (!_device.IsStarted)
        {
            await _bus.Send(new ConnectionSettingsNotAppliedEvent(StandInProject.IdOf("connectionSettings", ""), ConnectionSettingsEditor.Urn));
            return;
        }
        _polling = new CancellationTokenSource();
        await _bus.Send(new DevicePollingStartedEvent(_device.Address));
        _ = Poll(_polling.Token, once: false);
    }

    private bool? _running;

    private async Task Poll(CancellationToken? polling, bool once)
    {
        if (polling is not { } token)
        {
            return;
        }
        if (!once)
        {
            _running = null;
        }
        while (!token.IsCancellationRequested)
        {
            try
            {
                var running = await StandInDevice.Request(_device.Address, "STATUS") == "RUNNING";
                if (running != _running && !token.IsCancellationRequested)
                {
                    _running = running;
                    await _bus.Send(new DeviceConnectedEvent(_device.Address, running));
                }
                if (once)
                {
                    return;
                }
                await Task.Delay(ScanTime, token);
            }
            catch (OperationCanceledException)
            {
                return;
            }
            catch (Exception exception) when (exception is System.Net.Sockets.SocketException or IOException or FormatException)
            {
                if (!token.IsCancellationRequested)
                {
                    Disconnect();
                    await _bus.Send(_running is null ? new StartPollingFailedEvent() : new DeviceConnectionLostEvent(_device.Address));
                }
                return;
            }
        }
    }

    private async Task EnableOnlineMode()
    {
        if (_polling is null || !_device.IsRunning)
        {
            await _bus.Send(new AddMessageToFooter("Online mode needs a connected device that runs a program."));
            return;
        }
        _online = true;
        _nextBreakpoint = 0;
        await _bus.Send(new OnlineModeEnabledEvent());
        if (_device.Forced.Count > 0)
        {
            await _bus.Send(new ForcedOnlineVariablesDiscoveredEvent());
        }
        if (_device.Prepared.Count > 0)
        {
            await _bus.Send(new VariablePreparedValueDiscoveredEvent());
        }
        var enabled = _device.Breakpoints.Count(b => b.Enabled);
        await _bus.Send(new BreakpointsPolledEvent(
            _device.Breakpoints.Count == 0 ? BreakpointsState.NotExist
            : enabled == _device.Breakpoints.Count ? BreakpointsState.OnlyEnabled
            : enabled == 0 ? BreakpointsState.OnlyDisabled
            : BreakpointsState.ContainsBoth));
        await Suspend();
    }

    /// <summary>Stops at the next enabled breakpoint, in the first task that runs its program.</summary>
    private Task Suspend()
    {
        var stops = _device.Breakpoints.Where(b => b.Enabled)
                           .SelectMany(b => _device.Links.Where(link => link.Program == b.Program).Take(1).Select(link => (link.Task, b.Program, b.Line)))
                           .ToList();
        if (!_online || stops.Count == 0)
        {
            return Task.CompletedTask;
        }
        Suspension = stops[_nextBreakpoint++ % stops.Count];
        return _bus.Send(new DebuggerSuspendedEvent(StandInProject.IdOf("task", Suspension.Value.Task)));
    }

    private async Task Step<TResult>(MessageBus.MessageHeaders.IResultChannel<TResult>? channel, Func<bool, TResult> result, bool stopAgain)
    {
        var suspended = _online && Suspension is not null;
        Suspension = null;
        await Reply(channel, result(!suspended));
        if (suspended && stopAgain)
        {
            await Task.Delay(ScanTime);
            await Suspend();
        }
    }

    private Task UnforceAll()
    {
        _device.Forced.Clear();
        return _bus.Send(new AllVariablesUnforcedEvent());
    }

    private async Task WritePreparedValues(WriteAllPreparedValuesCommand command)
    {
        _device.Prepared.Clear();
        await _bus.Send(new AllPreparedValuesWrittenEvent());
        await Reply(command.Header.ResultChannel, new WriteAllPreparedValuesResult(!_online));
    }

    /// <summary>Leaves online mode; true when it was on.</summary>
    private bool SetOffline()
    {
        var was = _online;
        _online = false;
        Suspension = null;
        return was;
    }

    private static Task Reply<TResult>(MessageBus.MessageHeaders.IResultChannel<TResult>? channel, TResult result) =>
        channel?.Send(result) ?? Task.CompletedTask;

    public void Dispose() => _polling?.Cancel();
}
