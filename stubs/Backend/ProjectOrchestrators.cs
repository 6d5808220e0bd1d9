/*
 * Stand-ins for the application back end's create-project and open-project scenarios. When the
 * open project holds unsaved changes, each first has the main window offer its modified tabs and the project
 * for saving, as closing the main view does (no answer, or a tab still modified, cancels). Creating writes the project file with the wizard's choice; opening reads it
 * back. Each tells the main window how it ended (title, then ProjectCreationEnded or ProjectCreationFailed; a file
 * refused while a project is open ends in ProjectCreationCancelled and leaves that project open). Once the file is
 * accepted each ends the device connection, closes the open tabs (CloseAllDocuments), resets the main window (ResetProject) and empties the project tree,
 * waiting for both, and announces the project's device (with its modification's name from targets.txt), its task manager,
 * POU folder, communications folder, and the model's tasks, POUs, communications, program links and configurator
 * devices to it (and a POU whose declaration differs from its name, and more than one UART), reports a failure to the output pane over the bus, and completes the coordinator's header.
 */
using AgentModel.Contract;
using AgentModel.Messages;
using Application;
using Application.Messages;
using Application.Messages.Headers;
using Application.Messages.MainPresenter;
using BrariTix.Infrastructure.Adapters.Messages;
using BrariTix.Messages.Commands;
using MessageBus;
using ProjectTree.Messages;
using ProjectTree.Messages.Events;
using ProjectTree.Messages.ModbusMaster;
using Application.Messages.ProjectTree;
using UniformResourceName;

namespace BrariTix.Infrastructure.Stubs.Backend;

internal sealed class CreateProjectOrchestratorFactory(StandInProject project, IMessageBus bus, Func<IAgent> tree, DeviceServices device, IReplyAgent documentDock) : ICreateProjectOrchestratorFactory
{
    public IOrchestrator Create(CreateProjectContext context) => new Scenario(() =>
    {
        project.Create(context.ProjectPath, new Dictionary<string, string>
        {
            ["target"] = context.TargetUniqueId.ToString(),
            ["targetFile"] = context.TargetFileName,
            ["modification"] = context.ModificationId,
            ["author"] = context.AuthorName
        });
    }, project, bus, tree, device, documentDock, context.ReplyTo, context.Header);
}

internal sealed class OpenProjectOrchestratorFactory(StandInProject project, IMessageBus bus, Func<IAgent> tree, DeviceServices device, IReplyAgent documentDock) : IOpenProjectOrchestratorFactory
{
    public IOrchestrator Create(OpenProjectContext context) =>
        new Scenario(() => project.Open(context.FileName), project, bus, tree, device, documentDock, context.ReplyTo, context.Header);
}

internal sealed class Scenario(Action work, StandInProject project, IMessageBus bus, Func<IAgent> tree, DeviceServices device, IReplyAgent documentDock, IAgent replyTo, CompletionHeader header) : IOrchestrator, IAgent
{
    private readonly TaskCompletionSource<bool?> _saveAnswer = new();

    public string? Name => nameof(Scenario);

    public async Task Start()
    {
        var refused = true;
        try
        {
            // The main window offers the open project's modified tabs and the project for saving; no answer cancels.
            if (await CloseMainViewService.OfferSaving(documentDock, project, replyTo, this)
                && !await CloseMainViewService.Settle(documentDock, project, await _saveAnswer.Task))
            {
                await replyTo.Send(new ProjectCreationCancelled());
                return;
            }
            work();
            refused = false;
            await bus.Send(new ProjectCreationStartedEvent());
            device.Disconnect();
            // The main window closes the earlier project's tabs before it resets, and handles both in order.
            await replyTo.Send(new CloseAllDocuments());
            var reset = new TaskCompletionSource();
            await replyTo.Send(new ResetProject(() => { reset.SetResult(); return Task.CompletedTask; }));
            await reset.Task;
            var emptied = new TaskCompletionSource();
            await tree().Send(new ResetTree(emptied.SetResult));
            await emptied.Task;
            await bus.Send(new ProjectCreatedEvent(project.Name));
            await Announce();
            await replyTo.Send(new ProjectCreationEnded());
            await bus.Send(new CodeGenerationInitializedEvent());
        }
        catch (Exception exception)
        {
            // A file refused before anything changed leaves the open project as it was.
            await replyTo.Send(refused && project.FileName is not null ? new ProjectCreationCancelled() : new ProjectCreationFailed());
            await bus.Send(new AddMessageToFooter(exception.Message, exception));
        }
        finally
        {
            header.Complete();
        }
    }

    private async Task Announce()
    {
        var deviceId = StandInProject.IdOf("device", "");
        var taskManager = StandInProject.IdOf("taskManager", "");
        var communications = StandInProject.IdOf("communications", "");
        var target = TargetsService.Read(TargetsService.FileName).FirstOrDefault(t => t.UniqueId.ToString().Equals(project.Values("target").FirstOrDefault(), StringComparison.OrdinalIgnoreCase));
        var modification = project.Values("modification").FirstOrDefault() ?? string.Empty;
        modification = target?.Modifications.FirstOrDefault(m => m.Id == modification)?.DisplayName ?? modification;
        await bus.Send(new DeviceAddedEvent(deviceId, "PLC", modification, StandInEditors.DeviceUrn, ConnectionSettingsEditor.Urn, StandInProject.IdOf("connectionSettings", "")));
        await bus.Send(new TaskManagerAddedEvent(taskManager, "Tasks", [new ConnectableComponentData("Task", UrnOf("task"))], StandInEditors.TaskManagerUrn, deviceId));
        await bus.Send(new PouAddedEvent(StandInProject.IdOf("pou", ""), deviceId, "POU",
            [new ConnectableComponentData("Program", UrnOf("program")), new ConnectableComponentData("Function", UrnOf("function")),
             new ConnectableComponentData("Function block", UrnOf("functionBlock"))]));
        await bus.Send(new ComponentAddedEvent(new CommunicationsComponent(communications, "Communications", "Communications", UrnOf("communications"), "Communications",
            [new ConnectableComponentData("Modbus TCP master", UrnOf("tcpMaster")), new ConnectableComponentData("TCP server", UrnOf("tcpServer")),
             new ConnectableComponentData("UART", UrnOf("uart"))], deviceId)));
        foreach (var name in project.Values("task"))
        {
            await bus.Send(new TaskAddedEvent(StandInProject.IdOf("task", name), name, name, UrnOf("task"), taskManager));
        }
        foreach (var key in new[] { "program", "function", "functionBlock" })
        {
            foreach (var name in project.Values(key))
            {
                await bus.Send(new PouComponentAddedEvent(ComponentOf(key, StandInProject.IdOf(key, name), name, name)));
                await ModelEvents.NameState(project, bus, StandInProject.IdOf(key, name), (name, name));
            }
        }
        // The tree takes communications in place of an opening placeholder under their parent.
        foreach (var key in new[] { "tcpMaster", "tcpServer", "uart", "slave" })
        {
            foreach (var entry in project.Values(key))
            {
                var name = StandInProject.NameIn(key, entry);
                var parent = key == "slave" ? StandInProject.IdOf("tcpMaster", entry.Split('>')[0]) : communications;
                await bus.Send(new ComponentOpeningStartedEvent(StandInProject.IdOf(key, name), parent, name, UrnOf(key)));
                await bus.Send(new ComponentOpenedEvent(ComponentOf(key, StandInProject.IdOf(key, name), name, name)));
            }
        }
        await ModelEvents.UartsInUse(project, bus);
        foreach (var task in project.Values("task"))
        {
            var order = 0;
            foreach (var program in project.Links(task))
            {
                await bus.Send(new ProgramLinkedToTaskEvent(StandInProject.IdOf("task", task), program, order++));
            }
        }
        foreach (var name in project.Values("configurator"))
        {
            await bus.Send(new ConfiguratorDeviceAddedEvent(StandInProject.IdOf("configurator", name), name, StandInConfigurator.DisplayName, StandInConfigurator.DeviceUrn));
        }
    }

    public Task Send(object message)
    {
        _saveAnswer.TrySetResult((message as ShowMessageViewResult<ProjectPreviousSavingHeader>)?.Result);
        return Task.CompletedTask;
    }

    public StopWaiting Stop() => new(Task.CompletedTask);

    /// <summary>The component of the model's key, as the tree takes it when it is added or opened.</summary>
    public static ProjectComponent ComponentOf(string key, Guid id, string name, string displayName) => key switch
    {
        "task" => new TaskComponent(id, name, displayName, UrnOf(key), name),
        "program" => new ProgramComponent(id, name, displayName, UrnOf(key), name),
        "function" => new FunctionComponent(id, name, displayName, UrnOf(key), name),
        "functionBlock" => new FunctionBlockComponent(id, name, displayName, UrnOf(key), name),
        "tcpServer" => new TcpServerComponent(id, name, displayName, UrnOf(key), name),
        "uart" => new UartComponent(id, name, displayName, UrnOf(key), name),
        "slave" => new SlaveDeviceComponent(id, name, displayName, UrnOf(key), name),
        _ => new TcpMasterComponent(id, name, displayName, UrnOf(key), name, [new ConnectableComponentData("Slave device", UrnOf("slave"))])
    };

    /// <summary>The plug-in a component of the model's key is made by.</summary>
    public static Urn UrnOf(string key) => new(new Nid("plugin"), key switch
    {
        "functionBlock" => "function_block",
        "tcpMaster" => "tcp_master",
        "tcpServer" => "tcp_server",
        _ => key
    });
}
