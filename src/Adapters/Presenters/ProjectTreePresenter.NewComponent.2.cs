/*
 * Keeps the project tree's view models in step with project messages. The constructor starts an
 * agent whose message function is a registrator, then maps each message type to a matching private
 * Handle overload. Handlers look up view models from the tree root by component id or program
 * name. They add, replace, remove or mark items, and some set the shared _isModified flag. A
 * component being opened first appears as an OpeningComponentViewModel placeholder. A later
 * ComponentOpenedEvent swaps that placeholder for a view model built for the component's concrete
 * type.
 */
using System.Collections.ObjectModel;
using System.Runtime.InteropServices;
using System.Text;
using Application.Messages;
using Application.Messages.ProjectTree;
using Dock.Model.Mvvm.Controls;
using FunctionalProgramming;
using BrariTix.Infrastructure.Adapters.Messages.ProjectTree;
using BrariTix.Infrastructure.Adapters.ViewModels;
using BrariTix.Infrastructure.Adapters.ViewModels.ProjectTree;
using BrariTix.Infrastructure.Properties;
using ProjectBuilding.Messages;
using ProjectTree.Messages;
using ProjectTree.Messages.Events;
using UniformResourceName;
using static FunctionalProgramming.Prelude;

namespace BrariTix.Infrastructure.Adapters.Presenters;

public sealed partial class ProjectTreePresenter : Tool, INameValidator, AgentModel.Contract.IAgent
{
    private ProjectTreePresenter(AgentModel.Contract.IAgent<Exception> errorHandler, AgentModel.Contract.IAgent<AgentModel.Contract.LogMessage> logAgent, AgentModel.Contract.IAgent documentDockAgent)
    {
        _documentDockAgent = documentDockAgent;
        // The registrator's Handle is the agent's message function, so a message reaches a Handle
        // overload only if its type is registered below.
        var messageRegistrator = new AgentModel.MessageRegistrator(Name);
        // TaskScheduler.FromCurrentSynchronizationContext throws InvalidOperationException when
        // the constructing thread has no synchronization context, so construction must run on a
        // thread that has one, such as the UI thread.
        _self = AgentModel.Agent.Start(
            Name,
            messageRegistrator.Handle,
            errorHandler.Send,
            logAgent.Send,
            TaskScheduler.FromCurrentSynchronizationContext());
        messageRegistrator.RegisterHandler<ResetTree>(Handle);
        messageRegistrator.RegisterHandler<AddDeviceToTree>(Handle);
        messageRegistrator.RegisterHandler<AddPouToTree>(Handle);
        messageRegistrator.RegisterHandler<AddPouComponentToTree>(Handle);
        messageRegistrator.RegisterHandler<AddTaskManagerToTree>(Handle);
        messageRegistrator.RegisterHandler<AddTaskToTree>(Handle);
        messageRegistrator.RegisterHandler<UpdateComponentName>(Handle);
        messageRegistrator.RegisterHandler<MarkAsSaved>(Handle);
        messageRegistrator.RegisterHandler<RemoveTaskFromTree>(Handle);
        messageRegistrator.RegisterHandler<RemoveCommunicationFromTree>(Handle);
        messageRegistrator.RegisterHandler<RemoveCommunicationInterfaceFromTree>(Handle);
        messageRegistrator.RegisterHandler<RemovePouComponentFromTree>(Handle);
        messageRegistrator.RegisterHandler<AddLinkOfNonExistentProgramToTask>(Handle);
        messageRegistrator.RegisterHandler<LinkProgramToTask>(Handle);
        messageRegistrator.RegisterHandler<MarkComponentAsUnavailable>(Handle);
        messageRegistrator.RegisterHandler<CancelAddingComponent>(Handle);
        messageRegistrator.RegisterHandler<UpdateProjectTreeItemError>(Handle);
        messageRegistrator.RegisterHandler<UpdateProjectTreeItemIconError>(Handle);
        messageRegistrator.RegisterHandler<UpdateProgramLinkError>(Handle);
        messageRegistrator.RegisterHandler<MarkProgramLinkAsValid>(Handle);
        messageRegistrator.RegisterHandler<OpenDeviceConnectionSettings>(Handle);
        messageRegistrator.RegisterHandler<SaveProjectIfModified>(Handle);
        messageRegistrator.RegisterHandler<UpdateDeviceViewModel>(Handle);
        messageRegistrator.RegisterHandler<UnlinkProgramFromTask>(Handle);
        messageRegistrator.RegisterHandler<ConnectToDevice>(Handle);
        messageRegistrator.RegisterHandler<UpdateProgramLinkOrder>(Handle);
        messageRegistrator.RegisterHandler<EnableOnlineMode>(Handle);
        messageRegistrator.RegisterHandler<AddOpeningComponentToTree>(Handle);
        messageRegistrator.RegisterHandler<DisableOnlineMode>(Handle);
        messageRegistrator.RegisterHandler<ComponentOpenedEvent>(Handle);
        messageRegistrator.RegisterHandler<ComponentAddedEvent>(Handle);
    }

    /// <summary>
    /// Builds a typed view model for the opened component, then puts it in place of the placeholder
    /// that has the same ProjectComponentUId.
    /// </summary>
    private void Handle(ComponentOpenedEvent ev)
    {
        var component = ev.Component;
        // A Modbus master shows its limit text only when MaxCount has a value, formatted with that
        // count (MaxCount 4 gives the text with 4); otherwise the text is empty. A Modbus slave
        // always formats its text with its instance name. Any component type not listed throws
        // NotSupportedException.
        NewProjectTreeItemViewModel viewModel = component switch
        {
            ModbusMasterComponent modbusComponent =>
                CreateModbusComponentViewModel(
                    modbusComponent.UniqueId,
                    modbusComponent.InstanceName,
                    modbusComponent.DisplayName,
                    modbusComponent.PluginUrn,
                    modbusComponent.MaxCount.AsOption(),
                    modbusComponent.ConnectableComponents,
                    modbusComponent.MaxCount.AsOption()
                        .Match(
                            max => string.Format(Resources.CannotAddModbusSlaveDeviceDueLimit, max),
                            () => string.Empty)),
            ModbusSlaveComponent modbusComponent =>
                CreateModbusComponentViewModel(
                    modbusComponent.UniqueId,
                    modbusComponent.InstanceName,
                    modbusComponent.DisplayName,
                    modbusComponent.PluginUrn,
                    modbusComponent.MaxCount.AsOption(),
                    modbusComponent.ConnectableComponents,
                    string.Format(Resources.CannotAddNetworkInterfaceDueLimit, modbusComponent.InstanceName)),
            ModbusSlaveDeviceComponent modbusDeviceComponent =>
                CreateModbusSlaveDeviceViewModel(modbusDeviceComponent),
            TcpServerComponent tcpServerComponent =>
                CreateTcpServerViewModel(tcpServerComponent),
            UartComponent uartComponent =>
                CreateUartViewModel(uartComponent),
            TaskComponent taskComponent =>
                CreateTaskViewModel(taskComponent),
            _ => throw new NotSupportedException()
        };
        // Throws InvalidOperationException when no placeholder matches or its parent container
        // cannot be found. Otherwise ReplaceComponent swaps the placeholder inside that parent.
        Some(viewModel)
            .Tap(newViewModel =>
            {
                var oldViewModel = FindViewModelFromRoot<OpeningComponentViewModel>(vm =>
                    vm.ProjectComponentUId == newViewModel.ProjectComponentUId);
                oldViewModel
                    .Match(
                        old => FindParentComponentContainer(old, ViewModel!)
                            .OrElse(() => throw new InvalidOperationException())
                            .Tap(parent => ReplaceComponent(parent, old, newViewModel)),
                        () => throw new InvalidOperationException());
            });
    }

    /// <summary>
    /// Puts a placeholder for a component that is being opened under the parent whose id matches
    /// ParentComponentUId. Throws InvalidOperationException when no such parent exists.
    /// </summary>
    private void Handle(AddOpeningComponentToTree c)
    {
        var parent = FindViewModelFromRoot<NewProjectTreeItemViewModel>(
                model => model.ProjectComponentUId == c.ParentComponentUId)
            .Map(model => model as IComponentContainer)
            .OrElse(() => throw new InvalidOperationException());
        parent = parent.Tap(parent =>
        {
            parent.Items.Add(
                new OpeningComponentViewModel(
                    c.ComponentUId,
                    c.Name,
                    c.PluginUrn,
                    null,
                    null));
        });
        // Sorting after the insert moves the placeholder from the end of Items to its sorted
        // position among its siblings.
        parent.Tap(SortViewModels);
    }

    /// <summary>
    /// Removes the AddingViewModel placeholder for a component whose addition was cancelled. Throws
    /// InvalidOperationException when the placeholder or its parent container is missing.
    /// </summary>
    private void Handle(CancelAddingComponent c)
    {
        var theAdding = FindViewModelFromRoot<AddingViewModel>(viewModel =>
            viewModel.ProjectComponentUId == c.ProjectComponentUId);
        theAdding
            .Match(
                adding => FindParentComponentContainer(adding!, ViewModel!)
                    .Match(
                        parent => parent.Items.Remove(adding),
                        () => throw new InvalidOperationException()),
                () => throw new InvalidOperationException());
    }

    /// <summary>
    /// Marks the matching item unavailable, copies the error title and message onto it, and blanks
    /// its DisplayName. Throws InvalidOperationException when no item has the id.
    /// </summary>
    private void Handle(MarkComponentAsUnavailable c)
    {
        var viewModel = FindViewModelFromRoot<NewProjectTreeItemViewModel>(
            viewModel => viewModel.ProjectComponentUId == c.ComponentUId);
        viewModel
            .Match(
                component =>
                {
                    component.IsUnavailable = true;
                    component.ErrorMessage = c.Error.ErrorMessage;
                    component.ErrorTitle = c.Error.ErrorTitle;
                    component.DisplayName = string.Empty;
                },
                () => throw new InvalidOperationException());
    }

    /// <summary>
    /// Both the task and the named program must exist, or InvalidOperationException is thrown. The
    /// link is appended, the task's items are re-sorted by Order, and the program records the task
    /// id.
    /// </summary>
    private void Handle(LinkProgramToTask c)
    {
        var taskViewModel = FindViewModelFromRoot<TaskViewModel>(
                taskViewModel => taskViewModel.ProjectComponentUId == c.TaskComponentUId)
            .OrElse(() => throw new InvalidOperationException());
        taskViewModel = taskViewModel.Tap(task =>
        {
            var program = FindViewModelFromRoot<ProgramViewModel>(p =>
                    EqualsProgramNames(p.Name, c.ProgramName))
                .OrElse(() => throw new InvalidOperationException());

            program = program.Tap(_ => task.Items.Add(new ProgramLinkViewModel(
                    c.ProgramName,
                    c.ProgramExecutionOrder,
                    Translator.To(ImmutableCollectionsMarshal.AsImmutableArray(Encoding.UTF8.GetBytes(Resources.ProgramLinkImage))),
                    false)))
                .Tap(_ =>
                {
                    // OrderBy is stable, so links with equal Order keep their insertion order.
                    // Existing orders 2 and 1 plus a new 3 give 1, 2, 3.
                    var orderedLinks = task.Items
                        .OfType<ProgramLinkViewModel>()
                        .OrderBy(l => l.Order)
                        .AsOption();
                    orderedLinks.Tap(orderedLinks =>
                    {
                        // Items becomes a new collection that holds only the ProgramLinkViewModel
                        // entries in sorted order.
                        task.Items = new ObservableCollection<ViewModelBase>(orderedLinks);
                    });
                });
            // Where leaves the program out when it already lists this task, so a repeated link
            // adds no duplicate task id.
            program = program.Where(program => !program.LinkedTaskComponentUIds.Contains(c.TaskComponentUId));
            program.Tap(program => { program.LinkedTaskComponentUIds.Add(c.TaskComponentUId); });
        });
        // The modified flag is set only when the task lookup succeeded.
        taskViewModel.Tap(_ => { _isModified = true; });
    }

    /// <summary>
    /// Adds a ProgramLinkErrorViewModel for a link whose program is not in the tree. When the task
    /// is missing, nothing happens and nothing is thrown. _isModified is left unchanged here.
    /// </summary>
    private void Handle(AddLinkOfNonExistentProgramToTask c)
    {
        FindViewModelFromRoot<TaskViewModel>(taskViewModel =>
                taskViewModel.ProjectComponentUId == c.TaskComponentUId)
            .Match(viewModel => Some(viewModel.Items),
                () => None)
            .Tap(items => items.Add(new ProgramLinkErrorViewModel(c.ProgramName, c.ProgramExecutionOrder)));
    }

    /// <summary>
    /// Throws InvalidOperationException when the task is missing.
    /// </summary>
    private void Handle(UnlinkProgramFromTask c)
    {
        FindViewModelFromRoot<TaskViewModel>(taskViewModel =>
                taskViewModel.ProjectComponentUId == c.TaskComponentUId)
            .Match(
                task =>
                {
                    // Only the first link whose name matches is removed, and _isModified is set
                    // only when such a link exists.
                    task.Items
                        .OfType<ProgramLinkViewModel>()
                        .Where(link => EqualsProgramNames(link.Name, c.ProgramName))
                        .FirstOrDefault().AsOption()
                        .Tap(link =>
                        {
                            task.Items.Remove(link);
                            _isModified = true;
                        });
                    // The task id is removed from the program's LinkedTaskComponentUIds even when
                    // no link was found. If the program is not found, this step is skipped.
                    return FindViewModelFromRoot<ProgramViewModel>(p =>
                            EqualsProgramNames(p.Name, c.ProgramName))
                        .Tap(program => program.LinkedTaskComponentUIds.Remove(c.TaskComponentUId));
                },
                () => throw new InvalidOperationException());
    }
}
