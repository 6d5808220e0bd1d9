/*
 * Stand-in for the application back end's project tree scenarios (adding, renaming, removing,
 * linking, name syncing, tag import). Each scenario works on its inputs: it talks to the tree
 * presenter with the same messages the back end sends, keeps the change in the project model of
 * the project stand-in (added, renamed and removed components, program links, component texts), tells
 * the tree after a link, unlink or removal whether each program is linked from a task, and completes the
 * CompletionHeader it was handed when it ends. A POU whose declaration differs from its name is reported with
 * NameMismatchWithFileNameDetectedEvent (either sync ends it with NameMismatchWithFileNameFixedEvent), a project with more
 * than one UART with MultipleUartUsageDetectedEvent. The real back end is not part of this program.
 */
using AgentModel.Contract;
using AgentModel.Messages;
using Application;
using Application.AddNewComponentSaga;
using Application.LinkProgramToTaskSaga;
using Application.Messages.ProjectTree;
using BrariTix.Infrastructure.Adapters.Messages.ProjectTree;
using BrariTix.Infrastructure.Adapters.Presenters;
using BrariTix.Infrastructure.Adapters.ViewModels;
using BrariTix.Infrastructure.Adapters.ViewModels.ProjectTree;
using BrariTix.Messages.Commands;
using ProjectTree.Messages;
using ProjectTree.Messages.Events;
using ProjectTree.Messages.ModbusMaster;
using UniformResourceName;

namespace BrariTix.Infrastructure.Stubs.Backend;

/// <summary>A scenario that runs a function when started.</summary>
internal sealed class StandInScenario(Func<Task> start) : IOrchestrator
{
    public Task Start() => start();
}

/// <summary>
/// Adds a component: asks the tree for a placeholder, then on CommitAdding sends the node, named as
/// typed into the placeholder the tree holds, for the
/// kind of component named by the plug-in (task, program, function, function block, Modbus, TCP
/// server, UART, slave device); on CancelAdding it removes the placeholder.
/// </summary>
internal sealed class StandInAddNewComponentOrchestratorFactory(StandInProject project, MessageBus.IMessageBus bus) : IAddNewComponentOrchestratorFactory
{
    public IOrchestrator Create(AddNewComponentContext context) => new AddingScenario(context, project, bus);

    private sealed class AddingScenario(AddNewComponentContext context, StandInProject project, MessageBus.IMessageBus bus) : IOrchestrator, IAgent
    {
        private readonly Guid _newComponentUId = Guid.NewGuid();
        private string _name = "";

        public string? Name => nameof(AddingScenario);

        public Task Start() =>
            context.Presenter.Send(new ShowAddingComponent(context.ParentComponentUId, this, TemplateName(), _newComponentUId,
                context.TemplateName, context.PluginUrn?.ToString() ?? ""));

        public async Task Send(object message)
        {
            switch (message)
            {
                case CommitAdding:
                    var typed = TypedName((context.Presenter as ProjectTreePresenter)?.ViewModel.Items ?? []);
                    _name = string.IsNullOrWhiteSpace(typed) ? TemplateName() : typed;
                    await context.Presenter.Send(NodeMessage());
                    project.Add(_newComponentUId, Key(), _name, context.ParentComponentUId);
                    // A new POU's text opens and closes with its kind's keywords, under its name.
                    if (Key() switch { "program" => "PROGRAM", "function" => "FUNCTION", "functionBlock" => "FUNCTION_BLOCK", _ => null } is { } keyword)
                        project.SetValues(StandInProject.TextKey(Key(), _name), [keyword + " " + _name, "END_" + keyword]);
                    if (Key() == "uart") await ModelEvents.UartsInUse(project, bus);
                    break;
                case CancelAdding:
                    await context.Presenter.Send(new RemoveComponentFromTree(_newComponentUId));
                    break;
                default:
                    return;
            }

            context.Header.Complete();
        }

        public StopWaiting Stop() => new(Task.CompletedTask);

        private string? TypedName(IEnumerable<ViewModelBase> items) =>
            items.OfType<AddingViewModel>().FirstOrDefault(adding => adding.ProjectComponentUId == _newComponentUId)?.EditableName
            ?? items.OfType<IComponentContainer>().Select(container => TypedName(container.Items)).FirstOrDefault(name => name is not null);

        private string TemplateName() => new string(context.TemplateName.Where(char.IsLetterOrDigit).ToArray()) is { Length: > 0 } t ? t : "Component";

        private string Key()
        {
            var kind = context.PluginUrn?.ToString().ToLowerInvariant() ?? "";
            return kind switch
            {
                _ when kind.Contains("task") => "task",
                _ when kind.Contains("program") => "program",
                _ when kind.Contains("function_block") || kind.Contains("functionblock") => "functionBlock",
                _ when kind.Contains("function") => "function",
                _ when kind.Contains("tcp_server") => "tcpServer",
                _ when kind.Contains("uart") => "uart",
                _ when kind.Contains("slave") => "slave",
                _ => "tcpMaster"
            };
        }

        private object NodeMessage()
        {
            var urn = context.PluginUrn ?? new Urn(new Nid("plugin"), "component");
            return Key() switch
            {
                "task" => new AddTaskToTree(_newComponentUId, _name, context.TemplateName, urn, context.ParentComponentUId),
                "program" => new AddPouComponentToTree(_newComponentUId, _name, context.TemplateName, urn, PouType.Program, _name),
                "functionBlock" => new AddPouComponentToTree(_newComponentUId, _name, context.TemplateName, urn, PouType.FunctionBlock, _name),
                "function" => new AddPouComponentToTree(_newComponentUId, _name, context.TemplateName, urn, PouType.Function, _name),
                var key => new ComponentAddedEvent(Scenario.ComponentOf(key, _newComponentUId, _name, context.TemplateName))
            };
        }
    }
}

/// <summary>
/// Renames a component: the tree gets the new name and a program's links under their tasks, and leaves edit mode. A POU's
/// declaration keeps its name, so a POU whose text declares the old name now mismatches its name (both sync entries fix it).
/// </summary>
internal sealed class StandInRenameComponentOrchestratorFactory(StandInProject project, MessageBus.IMessageBus bus) : IRenameComponentOrchestratorFactory
{
    public IOrchestrator Create(RenameComponentContext context) => new StandInScenario(async () =>
    {
        var before = ModelEvents.Names(project, context.ComponentUId);
        await ModelEvents.Rename(project, bus, context.ComponentUId, context.NewName);
        await context.Presenter.Send(new UpdateComponentName(context.NewName, context.ComponentUId));
        await context.Presenter.Send(new CancelNameEditing(context.ComponentUId));
        await ModelEvents.NameState(project, bus, context.ComponentUId, before);
        context.Header.Complete();
    });
}

/// <summary>What the back end publishes when the model's names and UARTs change.</summary>
internal static class ModelEvents
{
    /// <summary>A POU's instance name (what its text declares, else its name) and its name; null for any other component.</summary>
    public static (string Instance, string Name)? Names(StandInProject project, Guid id) =>
        project.Component(id) is ("program" or "function" or "functionBlock", var name) ? (project.DeclaredName(name) ?? name, name) : null;

    /// <summary>
    /// Tells the tree a POU's instance name when its declaration changed, and whether it differs from the component's
    /// name: NameMismatchWithFileNameDetectedEvent while it does, NameMismatchWithFileNameFixedEvent once it no longer does.
    /// </summary>
    public static async Task NameState(StandInProject project, MessageBus.IMessageBus bus, Guid id, (string Instance, string Name)? before)
    {
        if (before is not var (instance, name) || Names(project, id) is not var (newInstance, newName)) return;
        if (newInstance != instance) await bus.Send(new ComponentInstanceNameChangedEvent(id, newInstance));
        if (!Same(newInstance, newName)) await bus.Send(new NameMismatchWithFileNameDetectedEvent(id, newInstance));
        else if (!Same(instance, name)) await bus.Send(new NameMismatchWithFileNameFixedEvent(id));
    }

    /// <summary>Renames the component in the model; a program's links under their tasks follow it in the tree.</summary>
    public static async Task Rename(StandInProject project, MessageBus.IMessageBus bus, Guid id, string newName)
    {
        var old = project.Component(id) is ("program", var name) ? name : null;
        var links = project.Values("task").SelectMany(task => project.Links(task).Select((program, order) => (task, program, order)))
            .Where(link => link.program == old).ToList();
        project.Rename(id, newName);
        foreach (var (task, _, order) in links)
        {
            await bus.Send(new ProgramUnlinkedFromTaskEvent(project.Id("task", task), old!, order));
            await bus.Send(new ProgramLinkedToTaskEvent(project.Id("task", task), newName, order));
        }
    }

    /// <summary>Tells the tree when the project holds more than one UART, naming them all.</summary>
    public static Task UartsInUse(StandInProject project, MessageBus.IMessageBus bus) =>
        project.Values("uart") is { Count: > 1 } uarts
            ? bus.Send(new MultipleUartUsageDetectedEvent([.. uarts.Select(uart => project.Id("uart", uart))]))
            : Task.CompletedTask;

    private static bool Same(string a, string b) => string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
}

/// <summary>
/// Removes a component after the user confirms, closing its tab; a "don't ask again" answer is kept per
/// confirmation key for the rest of the session.
/// </summary>
internal sealed class StandInRemoveComponentOrchestratorFactory(StandInProject project, MessageBus.IMessageBus bus) : IRemoveComponentOrchestratorFactory
{
    private readonly HashSet<string> _notAskAgain = [];

    public IRemoveComponentService Create(RemoveComponentContext context, IAgent presenter) => new Service(context, presenter);

    public IOrchestrator ConfigureForTask(Guid componentUId, IRemoveComponentService service) =>
        Confirmed(service, () => new TaskRemovedEvent(service.Context.ComponentUId));
    public IOrchestrator ConfigureForPou(Guid componentUId, IRemoveComponentService service) =>
        Confirmed(service, () => new ComponentRemovedEvent(service.Context.ComponentUId));
    public IOrchestrator ConfigureForSlave(Guid componentUId, IRemoveComponentService service) =>
        Confirmed(service, () => new CommunicationInterfaceRemovedEvent(service.Context.ComponentUId));
    public IOrchestrator ConfigureForModbus(Guid componentUId, IRemoveComponentService service) =>
        Confirmed(service, () => new CommunicationComponentRemovedEvent(service.Context.ComponentUId));
    public IOrchestrator ConfigureForTcpServer(Guid componentUId, IRemoveComponentService service) =>
        Confirmed(service, () => new CommunicationComponentRemovedEvent(service.Context.ComponentUId));
    public IOrchestrator ConfigureForUart(Guid componentUId, IRemoveComponentService service) =>
        Confirmed(service, () => new CommunicationInterfaceRemovedEvent(service.Context.ComponentUId));
    public IOrchestrator ConfigureForProgramLink(Guid taskComponentUId, IRemoveComponentService service) =>
        Confirmed(service, () =>
        {
            var links = project.Component(taskComponentUId) is { Key: "task" } task ? project.Links(task.Name) : [];
            var order = service.Context.LinkOrder;
            if (order < links.Count)
            {
                links.RemoveAt(order);
                project.SetLinks(project.Component(taskComponentUId)!.Value.Name, links);
            }
            // The links after the removed one move up.
            return new object[] { new ProgramUnlinkedFromTaskEvent(taskComponentUId, service.Context.LinkName!, order) }
                .Concat(links.Skip(order).Select((link, i) => new ProgramLinkOrderChangedEvent(taskComponentUId, link, order + i + 1, order + i))).ToArray();
        });
    public IOrchestrator ConfigureForConfigurator(IRemoveComponentService service) =>
        Confirmed(service, () => new ComponentRemovedEvent(service.Context.ComponentUId));

    private StandInScenario Confirmed(IRemoveComponentService service, Func<object> removal) => new(async () =>
    {
        var context = service.Context;
        if (_notAskAgain.Contains(context.ConfirmationKey))
        {
            await Remove(service, removal);
            context.Header.Complete();
            return;
        }

        await service.Presenter.Send(new ShowConfirmationView(context.DialogMessage, false, async result =>
        {
            if (result.IsConfirmed)
            {
                if (result.IsNotNeedConfirmation) _notAskAgain.Add(context.ConfirmationKey);
                await Remove(service, removal);
            }

            context.Header.Complete();
        }));
    });

    /// <summary>
    /// Takes the component out of the model, then announces the removal on the bus (the adapter
    /// closes the component's tab and tells the tree; an unlinking comes with the new orders of the links after it). A UART
    /// whose removal leaves one is no longer used twice.
    /// </summary>
    private async Task Remove(IRemoveComponentService service, Func<object> removal)
    {
        var removed = project.Component(service.Context.ComponentUId);
        project.Remove(service.Context.ComponentUId);
        var message = removal();
        foreach (var @event in message as object[] ?? [message]) await bus.Send(@event);
        if (removed is ("uart", _) && project.Values("uart") is [var last]) await bus.Send(new MultipleUartUsageFixedEvent(project.Id("uart", last)));
        await StandInLinkProgramToTaskOrchestratorFactory.ProgramStates(project, bus);
    }

    private sealed record Service(RemoveComponentContext Context, IAgent Presenter) : IRemoveComponentService;
}

/// <summary>
/// Links programs to a task at the orders following the given one. A program the task runs already
/// moves to that order rather than running twice, so dropping a linked program elsewhere in its
/// task reorders the links; every link whose order changed is moved in the tree.
/// </summary>
internal sealed class StandInLinkProgramToTaskOrchestratorFactory(StandInProject project, MessageBus.IMessageBus bus) : ILinkProgramToTaskOrchestratorFactory
{
    /// <summary>Tells the tree, from the model, whether each program is linked from a task.</summary>
    public static async Task ProgramStates(StandInProject project, MessageBus.IMessageBus bus)
    {
        foreach (var program in project.Values("program"))
            await bus.Send(new ProgramStateChangedEvent(project.Id("program", program), project.Values("link").Any(link => link.EndsWith(">" + program, StringComparison.Ordinal))));
    }

    private async Task Link(LinkProgramToTaskContext context, IReadOnlyList<string> programs)
    {
        var task = project.Component(context.TaskComponentUId) is { Key: "task" } component ? component.Name : null;
        var before = task is null ? [] : project.Links(task);
        var after = before.Where(link => !programs.Contains(link)).ToList();
        var order = context.Order - before.Take(context.Order).Count(programs.Contains);
        after.InsertRange(Math.Clamp(order, 0, after.Count), programs);
        if (task is not null) project.SetLinks(task, after);
        foreach (var (link, oldOrder) in before.Select((link, i) => (link, i)).Where(moved => after.IndexOf(moved.link) != moved.i))
            await context.Presenter.Send(new UpdateProgramLinkOrder(context.TaskComponentUId, link, oldOrder, after.IndexOf(link)));
        foreach (var program in programs.Where(program => !before.Contains(program)))
            await context.Presenter.Send(new LinkProgramToTask(context.TaskComponentUId, program, after.IndexOf(program)));
        await ProgramStates(project, bus);
    }

    public IOrchestrator CreateWithProgramSelection(LinkProgramToTaskContext context, string taskName) => new StandInScenario(() =>
        context.Presenter.Send(new ShowSelectProgramView(taskName, async names =>
        {
            await Link(context, names.ToList());
            context.Header.Complete();
        })));

    public IOrchestrator CreateForLinkByDragAndDrop(LinkProgramToTaskContext context, string programInstanceName) => new StandInScenario(async () =>
    {
        await Link(context, [programInstanceName]);
        context.Header.Complete();
    });
}

/// <summary>
/// Renames the component's file after the name in the tree: the declaration that opens its text in the
/// model (PROGRAM, FUNCTION or FUNCTION_BLOCK and a name) takes the tree's name.
/// </summary>
internal sealed class StandInSyncComponentNameOrchestratorFactory(StandInProject project, MessageBus.IMessageBus bus) : ISyncComponentNameOrchestratorFactory
{
    public IOrchestrator Create(SyncComponentNameContext context) => new StandInScenario(async () =>
    {
        var before = ModelEvents.Names(project, context.ComponentUId);
        if (before is var (_, name) && project.Values("text:" + name) is { Count: > 0 } text)
            project.SetValues("text:" + name, StandInProject.Declaration.Replace(string.Join('\n', text), "${1} " + context.Name, 1).Split('\n'));
        await ModelEvents.NameState(project, bus, context.ComponentUId, before);
        context.Header.Complete();
    });
}

/// <summary>Renames the component, in the model and the tree, after its file, unless another component has that name.</summary>
internal sealed class StandInChangeFileNameByComponentNameServiceFactory(StandInProject project, MessageBus.IMessageBus bus) : IChangeFileNameByComponentNameServiceFactory
{
    public IOrchestrator Create(ChangeFileNameContext context) => new StandInScenario(async () =>
    {
        if (!context.AllNames.Any(n => string.Equals(n, context.InstanceName, StringComparison.OrdinalIgnoreCase)) && project.Component(context.ComponentUId) is var (key, _))
        {
            var before = ModelEvents.Names(project, context.ComponentUId);
            await ModelEvents.Rename(project, bus, context.ComponentUId, context.InstanceName);
            await bus.Send(new ComponentNameChangedEvent(Scenario.ComponentOf(key, context.ComponentUId, context.InstanceName, context.InstanceName)));
            await ModelEvents.NameState(project, bus, context.ComponentUId, before);
        }

        context.Header.Complete();
    });
}

/// <summary>
/// Imports tags: the user picks the configurator device to import from, and its tags (the lines its
/// tab keeps in the model) that the slave device's text lacks are added to it.
/// </summary>
internal sealed class StandInImportTagsOrchestratorFactory(StandInProject project, MessageBus.IMessageBus bus) : IImportTagsOrchestratorFactory
{
    public IOrchestrator Create(ImportTagsContext context) => new StandInScenario(() =>
        context.Presenter.Send(new ShowConfiguratorDeviceSelectionView(async chosen =>
        {
            if (chosen.Select(project.Component).FirstOrDefault() is ("configurator", var device) && project.Component(context.ComponentUId) is var (_, slave))
            {
                var tags = project.Values(StandInProject.TextKey("slave", slave));
                var imported = project.Values(StandInProject.TextKey("configurator", device)).Where(tag => !tags.Contains(tag)).ToList();
                project.SetValues(StandInProject.TextKey("slave", slave), tags.Concat(imported));
                await bus.Send(new AddMessageToFooter($"Imported {imported.Count} tag(s) of {device} into {slave}."));
            }
            context.Header.Complete();
        })));
}
