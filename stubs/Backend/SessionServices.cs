/*
 * Stand-ins for the application back end's session services: the close-main-view service (with
 * modified tabs or a modified project, offers each modified tab for saving, then asks whether to
 * save the project: yes saves it and no leaves it, and the program shuts down unless the answer
 * was none or a tab is still modified, which cancels the close), the code-generation state aggregator
 * (the main window may build once the back end reports code generation ready), the disconnect
 * service (stops the device polling, leaves online mode, then raises DevicePollingPausedEvent, which
 * the message adapter turns into the disconnected state of the main window and of the tree's device),
 * the updates agent (compares the program's version with the first version line of the update feed,
 * the local file the UpdateFeed setting names, updates.txt beside the program by default), the
 * debugger-location service (reports where the device stand-in's debugger stopped and opens or brings forward
 * the tab of the program it stopped in with OpenComponentEditorTabCommand), the breakpoint
 * remover (clears the device's breakpoints) and the change rollback (puts the component's open tab
 * back to the text the model holds).
 */
using AgentModel;
using AgentModel.Contract;
using Application;
using Application.Messages;
using Application.Messages.DocumentDock;
using Application.Messages.Headers;
using Application.RemoveBreakpointsSaga;
using BrariTix.Infrastructure.Settings;
using BrariTix.Infrastructure.Adapters.Messages;
using BrariTix.Infrastructure.Adapters.Messages.ProjectTree;
using BrariTix.Messages.CommandResults;
using BrariTix.Messages.Commands;
using EditorModule.MessageSystem;
using FunctionalProgramming;
using MessageBus;
using OnlineMode.Messages;
using OnlineMode.Messages.Events;
using ProjectTree.Messages.Events;
using UniformResourceName;

namespace BrariTix.Infrastructure.Stubs.Backend;

internal sealed class CloseMainViewService(IReplyAgent documentDock, StandInProject project) : IAgent
{
    private CloseApplication? _closing;

    public string? Name => nameof(CloseMainViewService);

    public async Task Send(object message)
    {
        switch (message)
        {
            case CloseApplication close:
                if (!await OfferSaving(documentDock, project, close.Sender, this))
                {
                    await close.OnShutdown();
                    return;
                }
                _closing = close;
                return;
            case ShowMessageViewResult<ProjectPreviousSavingHeader> answer when _closing is { } closing:
                _closing = null;
                if (!await Settle(documentDock, project, answer.Result))
                {
                    await answer.Sender.Send(new ClosingCancelled());
                    return;
                }
                await closing.OnShutdown();
                return;
            default:
                throw new UnhandledMessageException(Name, message);
        }
    }

    public StopWaiting Stop() => new(Task.CompletedTask);

    /// <summary>
    /// With modified tabs or a modified project, offers each modified tab for saving, then asks the main window whether
    /// to save the project, answered to answerTo; false when nothing is unsaved.
    /// </summary>
    public static async Task<bool> OfferSaving(IReplyAgent documentDock, StandInProject project, IAgent mainWindow, IAgent answerTo)
    {
        var unsaved = await documentDock.Ask<FList<TabData>>(new GetAllUnsavedTabs());
        if (!unsaved.Any() && !project.IsModified)
        {
            return false;
        }
        foreach (var tab in unsaved)
        {
            await mainWindow.Send(new ShowSaveChangesView(tab.UniqueId, tab.DocumentUrn));
        }
        // The main window answers in order, so the project is asked about after its tabs.
        await mainWindow.Send(new ShowMessageView<ProjectPreviousSavingHeader>(Properties.Resources.SaveChangesMessageBoxMessage, answerTo, new ProjectPreviousSavingHeader()));
        return true;
    }

    /// <summary>Takes the answer about the project: yes saves it; false when there was no answer or a tab is still modified.</summary>
    public static async Task<bool> Settle(IReplyAgent documentDock, StandInProject project, bool? answer)
    {
        if (answer is null || (await documentDock.Ask<FList<TabData>>(new GetAllUnsavedTabs())).Any())
        {
            return false;
        }
        if (answer == true && project.IsModified)
        {
            project.Save();
        }
        return true;
    }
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

internal sealed class DisconnectDeviceService(IMessageBus bus, DeviceServices device) : IDisconnectDeviceService
{
    public async Task Disconnect(bool isOnlineModeEnabled, IAgent replyTo)
    {
        device.Disconnect();
        if (isOnlineModeEnabled)
        {
            await replyTo.Send(new Application.Messages.MainPresenter.DisableOnlineMode());
        }
        await bus.Send(new DeviceCommunication.Messages.Events.DevicePollingPausedEvent());
        await bus.Send(new AddMessageToFooter("Disconnected from the device."));
    }
}

internal sealed class UpdatesAgent(ProgramSettings settings) : IAgent<IUpdatesAgentMessages>
{
    public string? Name => nameof(UpdatesAgent);

    public Task Send(IUpdatesAgentMessages message)
    {
        if (message is not CheckUpdates check)
        {
            throw new UnhandledMessageException(Name, message);
        }
        var current = typeof(UpdatesAgent).Assembly.GetName().Version ?? new Version();
        var feed = Path.Combine(AppContext.BaseDirectory, settings.Get("UpdateFeed", "updates.txt"));
        var latest = File.Exists(feed) ? File.ReadLines(feed).FirstOrDefault(line => line.Trim() is { Length: > 0 } text && !text.StartsWith('#')) : null;
        return Version.TryParse(latest?.Trim(), out var offered) && offered > current
            ? check.ReplyTo.Send(new UpdatesDiscovered($"Version {offered} is available (this is {current}). Install it?", "Update"))
            : Task.CompletedTask;
    }

    public StopWaiting Stop() => new(Task.CompletedTask);
}

internal sealed class ShowDebuggerLocationService(IMessageBus bus, DeviceServices device, StandInProject project, IReturnAddress returnAddress) : IShowDebuggerLocationService
{
    public async Task Show()
    {
        var suspension = device.Suspension;
        await bus.Send(new AddMessageToFooter(suspension is { } stop
            ? $"The debugger stopped in program {stop.Program} at line {stop.Line} (task {stop.Task})."
            : "The debugger is not stopped anywhere."));
        if (suspension is { } at && project.Id("program", at.Program) is var program && program != Guid.Empty)
        {
            await bus.Send(new OpenComponentEditorTabCommand(program, Scenario.UrnOf("program"),
                returnAddress.CreateHeader(returnAddress.CreateSingleMessageChannel<OpenComponentEditorTabResult>(_ => Task.CompletedTask))));
        }
    }
}

internal sealed class RemoveAllBreakpointsServiceFactory(IMessageBus bus, DeviceServices device) : IRemoveAllBreakpointsServiceFactory
{
    public IOrchestrator Create() => new Removal(bus, device);

    private sealed class Removal(IMessageBus bus, DeviceServices device) : IOrchestrator
    {
        public async Task Start()
        {
            var count = device.RemoveBreakpoints();
            await bus.Send(new BreakpointsPolledEvent(BreakpointsState.NotExist));
            await bus.Send(new AddMessageToFooter($"Removed {count} breakpoint(s)."));
        }
    }
}

internal sealed class RollbackComponentChangesService(StandInEditors editors) : IRollbackComponentChangesService
{
    public Task RollbackComponentChanges(Guid componentUId, Urn documentUrn, Func<Task> onRolledBack)
    {
        editors.Rollback(componentUId);
        return onRolledBack();
    }
}
