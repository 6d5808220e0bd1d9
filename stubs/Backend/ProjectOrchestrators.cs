/*
 * Stand-ins for the application back end's create-project and open-project scenarios. Creating
 * writes the project file with the wizard's choice; opening reads it back. Each tells the main
 * window how it ended (title, then ProjectCreationEnded or ProjectCreationFailed), empties the
 * project tree and announces the project's device, its task manager, POU folder, tasks, POUs and
 * program links of the model to it, reports a
 * failure to the output pane over the bus, and completes the coordinator's header.
 */
using AgentModel.Contract;
using AgentModel.Messages;
using Application;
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

internal sealed class CreateProjectOrchestratorFactory(StandInProject project, IMessageBus bus, Func<IAgent> tree) : ICreateProjectOrchestratorFactory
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
    }, project, bus, tree, context.ReplyTo, context.Header);
}

internal sealed class OpenProjectOrchestratorFactory(StandInProject project, IMessageBus bus, Func<IAgent> tree) : IOpenProjectOrchestratorFactory
{
    public IOrchestrator Create(OpenProjectContext context) =>
        new Scenario(() => project.Open(context.FileName), project, bus, tree, context.ReplyTo, context.Header);
}

internal sealed class Scenario(Action work, StandInProject project, IMessageBus bus, Func<IAgent> tree, IAgent replyTo, CompletionHeader header) : IOrchestrator
{
    public async Task Start()
    {
        try
        {
            await bus.Send(new ProjectCreationStartedEvent());
            work();
            var emptied = new TaskCompletionSource();
            await tree().Send(new ResetTree(emptied.SetResult));
            await emptied.Task;
            await bus.Send(new ProjectCreatedEvent(project.Name));
            await Announce();
            await replyTo.Send(new ProjectCreationEnded());
            await bus.Send(new CodeGenerationInitializedEvent());
        }
        catch (Exception exception) when (exception is IOException or UnauthorizedAccessException or InvalidDataException or ArgumentException or NotSupportedException)
        {
            await replyTo.Send(new ProjectCreationFailed());
            await bus.Send(new AddMessageToFooter(exception.Message, exception));
        }
        finally
        {
            header.Complete();
        }
    }

    private async Task Announce()
    {
        var device = StandInProject.IdOf("device");
        var taskManager = StandInProject.IdOf("task manager");
        var modification = project.Values("modification").FirstOrDefault() ?? string.Empty;
        await bus.Send(new DeviceAddedEvent(device, "PLC", modification, new Urn(new Nid("device"), "plc"), ConnectionSettingsEditor.Urn, StandInProject.IdOf("connection settings")));
        await bus.Send(new TaskManagerAddedEvent(taskManager, "Tasks", [new ConnectableComponentData("Task", new Urn(new Nid("device"), "task"))], new Urn(new Nid("device"), "task_manager"), device));
        await bus.Send(new PouAddedEvent(StandInProject.IdOf("pou"), device, "POU",
            [new ConnectableComponentData("Program", UrnOf("program")), new ConnectableComponentData("Function", UrnOf("function")),
             new ConnectableComponentData("Function block", UrnOf("functionBlock"))]));
        // The tree takes a communication component only in place of its adding placeholder, so the
        // model's communications are kept and saved but not announced on opening.
        foreach (var key in new[] { "task", "program", "function", "functionBlock" })
        {
            foreach (var name in project.Values(key))
            {
                var id = StandInProject.IdOf(name);
                var urn = UrnOf(key);
                await bus.Send(key switch
                {
                    "task" => new TaskAddedEvent(id, name, name, urn, taskManager),
                    "program" => new PouComponentAddedEvent(new ProgramComponent(id, name, name, urn, name)),
                    "function" => new PouComponentAddedEvent(new FunctionComponent(id, name, name, urn, name)),
                    _ => new PouComponentAddedEvent(new FunctionBlockComponent(id, name, name, urn, name))
                });
            }
        }
        foreach (var task in project.Values("task"))
        {
            var order = 0;
            foreach (var program in project.Links(task))
            {
                await bus.Send(new ProgramLinkedToTaskEvent(StandInProject.IdOf(task), program, order++));
            }
        }
    }

    /// <summary>The plug-in a component of the model's key is made by.</summary>
    public static Urn UrnOf(string key) => new(new Nid("plugin"), key switch
    {
        "functionBlock" => "function_block",
        "tcpMaster" => "tcp_master",
        "tcpServer" => "tcp_server",
        _ => key
    });
}
