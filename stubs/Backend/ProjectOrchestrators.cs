/*
 * Stand-ins for the application back end's create-project and open-project scenarios. Creating
 * writes the project file with the wizard's choice; opening reads it back. Each tells the main
 * window how it ended (title, then ProjectCreationEnded or ProjectCreationFailed), announces the
 * project's device, its task manager and the tasks of the model to the project tree, reports a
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
using UniformResourceName;

namespace BrariTix.Infrastructure.Stubs.Backend;

internal sealed class CreateProjectOrchestratorFactory(StandInProject project, IMessageBus bus) : ICreateProjectOrchestratorFactory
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
    }, project, bus, context.ReplyTo, context.Header);
}

internal sealed class OpenProjectOrchestratorFactory(StandInProject project, IMessageBus bus) : IOpenProjectOrchestratorFactory
{
    public IOrchestrator Create(OpenProjectContext context) =>
        new Scenario(() => project.Open(context.FileName), project, bus, context.ReplyTo, context.Header);
}

internal sealed class Scenario(Action work, StandInProject project, IMessageBus bus, IAgent replyTo, CompletionHeader header) : IOrchestrator
{
    public async Task Start()
    {
        try
        {
            await bus.Send(new ProjectCreationStartedEvent());
            work();
            await bus.Send(new ProjectCreatedEvent(project.Name));
            await Announce();
            await replyTo.Send(new ProjectCreationEnded());
            await bus.Send(new CodeGenerationInitializedEvent());
        }
        catch (Exception exception) when (exception is IOException or UnauthorizedAccessException or InvalidDataException)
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
        foreach (var task in project.Values("task"))
        {
            await bus.Send(new TaskAddedEvent(StandInProject.IdOf(task), task, task, new Urn(new Nid("device"), "task"), taskManager));
        }
    }
}
