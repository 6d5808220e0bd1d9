/*
 * Stand-ins for the application back end's session services: the close-main-view service (asks
 * the document dock for modified tabs; each is offered for saving through ShowSaveChangesView and
 * the close is cancelled, otherwise the program shuts down), the code-generation state aggregator
 * (the main window may build once the back end reports code generation ready), the disconnect
 * service (leaves online mode, then tells the main window the device is disconnected), the
 * updates agent (compares the program's version with the one named by the BRARITIX_UPDATE_VERSION
 * setting), the debugger-location service, the breakpoint remover and the change rollback.
 */
using AgentModel;
using AgentModel.Contract;
using Application;
using Application.Messages;
using Application.Messages.DocumentDock;
using Application.RemoveBreakpointsSaga;
using BrariTix.Infrastructure.Adapters.Messages;
using BrariTix.Infrastructure.Adapters.Messages.ProjectTree;
using BrariTix.Messages.Commands;
using EditorModule.MessageSystem;
using FunctionalProgramming;
using MessageBus;
using OnlineMode.Messages;
using OnlineMode.Messages.Events;
using ProjectTree.Messages.Events;
using UniformResourceName;

namespace BrariTix.Infrastructure.Stubs.Backend;

internal sealed class CloseMainViewService(IReplyAgent documentDock) : IAgent
{
    public string? Name => nameof(CloseMainViewService);

    public async Task Send(object message)
    {
        if (message is not CloseApplication close)
        {
            throw new UnhandledMessageException(Name, message);
        }
        var unsaved = await documentDock.Ask<FList<TabData>>(new GetAllUnsavedTabs());
        if (!unsaved.Any())
        {
            await close.OnShutdown();
            return;
        }
        foreach (var tab in unsaved)
        {
            await close.Sender.Send(new ShowSaveChangesView(tab.UniqueId, tab.DocumentUrn));
        }
        await close.Sender.Send(new ClosingCancelled());
    }

    public StopWaiting Stop() => new(Task.CompletedTask);
}

internal sealed class CodeGenerationStateAggregator(Func<IAgent> mainPresenter) : IAgent
{
    public string? Name => nameof(CodeGenerationStateAggregator);

    public Task Send(object message) => message switch
    {
        CodeGenerationInitializedEvent => mainPresenter().Send(new CodeGenerationInitialized()),
        ProjectCreationStartedEvent or ProjectCreatedEvent => Task.CompletedTask,
        _ => throw new UnhandledMessageException(Name, message)
    };

    public StopWaiting Stop() => new(Task.CompletedTask);
}

internal sealed class DisconnectDeviceService(IMessageBus bus) : IDisconnectDeviceService
{
    public async Task Disconnect(bool isOnlineModeEnabled, IAgent replyTo)
    {
        if (isOnlineModeEnabled)
        {
            await replyTo.Send(new Application.Messages.MainPresenter.DisableOnlineMode());
        }
        await replyTo.Send(new Adapters.Messages.UpdateDeviceViewModel(ConnectionStatus.Disconnected, string.Empty));
        await bus.Send(new AddMessageToFooter("Disconnected from the device."));
    }
}

internal sealed class UpdatesAgent : IAgent<IUpdatesAgentMessages>
{
    public string? Name => nameof(UpdatesAgent);

    public Task Send(IUpdatesAgentMessages message)
    {
        if (message is not CheckUpdates check)
        {
            throw new UnhandledMessageException(Name, message);
        }
        var current = typeof(UpdatesAgent).Assembly.GetName().Version ?? new Version();
        return Version.TryParse(Environment.GetEnvironmentVariable("BRARITIX_UPDATE_VERSION"), out var offered) && offered > current
            ? check.ReplyTo.Send(new UpdatesDiscovered($"Version {offered} is available (this is {current}). Install it?", "Update"))
            : Task.CompletedTask;
    }

    public StopWaiting Stop() => new(Task.CompletedTask);
}

internal sealed class ShowDebuggerLocationService(IMessageBus bus) : IShowDebuggerLocationService
{
    public Task Show() => bus.Send(new AddMessageToFooter("The debugger is not stopped anywhere."));
}

internal sealed class RemoveAllBreakpointsServiceFactory(IMessageBus bus) : IRemoveAllBreakpointsServiceFactory
{
    public IOrchestrator Create() => new Removal(bus);

    private sealed class Removal(IMessageBus bus) : IOrchestrator
    {
        public Task Start() => bus.Send(new BreakpointsPolledEvent(BreakpointsState.NotExist));
    }
}

internal sealed class RollbackComponentChangesService : IRollbackComponentChangesService
{
    public Task RollbackComponentChanges(Guid componentUId, Urn documentUrn, Func<Task> onRolledBack) => onRolledBack();
}
