/*
 * Keeps the project tree's view models in step with component and debug messages. Each Handle
 * overload finds the nodes it needs by component unique id, searching from the root ViewModel, and
 * then inserts, replaces, renames, removes or flags them. Added nodes often take the place of an
 * AddingViewModel placeholder that already sits in the tree. Most lookups throw
 * InvalidOperationException when a node is missing, so a message must arrive after the node it
 * refers to exists. The shared _isModified flag is set by the add and rename handlers, cleared
 * by MarkAsSaved and ResetTree, and read by SaveProjectIfModified.
 */
using System.Collections.Immutable;

using AgentModel.Contract;

using Application.Messages;
using Application.Messages.ProjectTree;
using Application.Messages.ProjectTree.OnlineDebug;

using Avalonia;
using Avalonia.Controls;

using Dock.Model.Mvvm.Controls;


using FunctionalProgramming;

using MessageBus;



using BrariTix.Infrastructure.Adapters.Messages.ProjectTree;
using BrariTix.Infrastructure.Adapters.ViewModels;
using BrariTix.Infrastructure.Adapters.ViewModels.ProjectTree;

using ProjectTree.Messages;
using ProjectTree.Messages.Events;

using Serilog;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

using ModbusMaster = ProjectTree.Messages.ModbusMaster;

namespace BrariTix.Infrastructure.Adapters.Presenters;

public sealed partial class ProjectTreePresenter : Tool, INameValidator, IAgent
{
    /// <summary>
    /// Picks a branch by the runtime type of the component, and an unknown type throws
    /// NotSupportedException. Each branch builds its view model at once and only wraps the result
    /// with TaskEx.Return, so the tree has already changed when the task is returned. All branches
    /// except communications swap the created node in through ReplaceAddingViewModel.
    /// </summary>
    private Task Handle(ComponentAddedEvent ev) =>
        ev.Component switch
        {
            CommunicationsComponent communicationsComponent =>
                TaskEx.Return(FindViewModelFromRoot<DeviceViewModel>(viewModel =>
                    viewModel.ProjectComponentUId == communicationsComponent.ParentUniqueId).Match(device =>
                    {
                       // The communication factory is tried first and the Modbus factory only as a
                       // fallback. If both give nothing, NotSupportedException is thrown. If no
                       // DeviceViewModel matches ParentUniqueId, the outer Match throws
                       // InvalidOperationException.
                       return CreateNewCommunicationViewModel(communicationsComponent, device)
                            .OrElse(() => CreateNewModbusViewModel(communicationsComponent, device))
                            .Match(communicationsViewModel =>
                            {
                                // Only the CommunicationViewModel children are counted here, not
                                // every item under the device.
                                var communicationsViewModels = device.Items.OfType<CommunicationViewModel>().ToArray();
                                // ParentIndex is used only when it has a value that is at least
                                // the current communication count; in every other case the node
                                // goes to position 0. For example, with 2 communications,
                                // ParentIndex 3 inserts at 3, while ParentIndex 1 or no index
                                // inserts at 0.
                                var indexToInsert = communicationsComponent.ParentIndex;
                                device.Items.Insert(
                                    indexToInsert.HasValue &&
                                    indexToInsert.Value >= communicationsViewModels.Length
                                        ? indexToInsert.Value
                                        : 0,
                                    communicationsViewModel);
                                // The whole tree is sorted from the root, so the position from the
                                // insert may change again here.
                                SortViewModels(ViewModel);
                                return Prelude.Some(communicationsViewModel);
                            }, () => throw new NotSupportedException());
                    }, () => throw new InvalidOperationException())),
            ModbusSlaveComponent modbusSlaveComponent =>
                TaskEx.Return(ReplaceAddingViewModel(CreateModbusComponentViewModel(modbusSlaveComponent.UniqueId,
                    modbusSlaveComponent.Name, modbusSlaveComponent.DisplayName, modbusSlaveComponent.PluginUrn,
                    modbusSlaveComponent.ConnectableComponents))),
            ModbusMaster.TcpMasterComponent modbusMasterComponent =>
                TaskEx.Return(ReplaceAddingViewModel(CreateModbusComponentViewModel(modbusMasterComponent.UniqueId,
                    modbusMasterComponent.Name, modbusMasterComponent.DisplayName, modbusMasterComponent.PluginUrn,
                    modbusMasterComponent.ConnectableComponents))),
            ModbusMaster.SerialMasterComponent modbusMasterComponent =>
                TaskEx.Return(ReplaceAddingViewModel(CreateModbusComponentViewModel(modbusMasterComponent.UniqueId,
                    modbusMasterComponent.Name, modbusMasterComponent.DisplayName, modbusMasterComponent.PluginUrn,
                    modbusMasterComponent.ConnectableComponents))),
            ModbusMaster.SerialSlaveComponent modbusSlaveComponent =>
                TaskEx.Return(ReplaceAddingViewModel(CreateModbusSlaveDeviceViewModel(modbusSlaveComponent.UniqueId,
                    modbusSlaveComponent.Name, modbusSlaveComponent.DisplayName, modbusSlaveComponent.PluginUrn))),
            ModbusMaster.SerialUartComponent modbusUartComponent =>
                TaskEx.Return(ReplaceAddingViewModel(CreateUartViewModel(modbusUartComponent.UniqueId,
                    modbusUartComponent.Name, modbusUartComponent.DisplayName, modbusUartComponent.PluginUrn))),
            ModbusMaster.SlaveDeviceComponent modbusSlaveComponent =>
                TaskEx.Return(ReplaceAddingViewModel(CreateModbusSlaveDeviceViewModel(modbusSlaveComponent.UniqueId,
                    modbusSlaveComponent.Name, modbusSlaveComponent.DisplayName, modbusSlaveComponent.PluginUrn))),
            TcpServerComponent tcpServerComponent =>
                TaskEx.Return(ReplaceAddingViewModel(CreateTcpServerViewModel(tcpServerComponent))),
            UartComponent uartComponent =>
                TaskEx.Return(ReplaceAddingViewModel(CreateUartViewModel(uartComponent.UniqueId,
                    uartComponent.Name, uartComponent.DisplayName, uartComponent.PluginUrn))),
            TaskComponent taskComponent =>
                TaskEx.Return(ReplaceAddingViewModel(CreateTaskViewModel(taskComponent))),
            _ => throw new NotSupportedException()
        };

    /// <summary>
    /// Covers both ways a task can appear. If an AddingViewModel placeholder with the same id
    /// exists, it is replaced in its parent container. If not, the task is appended under the
    /// TaskManagerViewModel matched by TaskManagerUId.
    /// </summary>
    private void Handle(AddTaskToTree c) =>
        FindViewModelFromRoot<AddingViewModel>(viewModel => viewModel.ProjectComponentUId == c.ComponentUId)
            .Match(
                adding =>
                {
                    // A placeholder with no parent container throws. Otherwise the parent that now
                    // holds the new task is re-sorted and the project is marked modified.
                    _ =  FindParentComponentContainer(adding, ViewModel)
                    .OrElse(() => throw new InvalidOperationException())
                    .Tap(parent =>
                         ReplaceComponent(parent, adding, CreateTaskViewModel(new TaskComponent(c.ComponentUId, c.InstanceName, c.DisplayName, c.PluginUrn, c.InstanceName))))
                    .Tap(SortViewModels)
                    .Tap(_ => _isModified = true);
                },
                () =>
                {
                    // A missing task manager throws InvalidOperationException, so a task can't be
                    // added before its manager node exists.
                    _ = FindViewModelFromRoot<TaskManagerViewModel>(vm => vm.ProjectComponentUId == c.TaskManagerUId)
                        .OrElse(() => throw new InvalidOperationException())
                        .Tap(taskManager =>
                             taskManager.Items.Add(CreateTaskViewModel(new TaskComponent(c.ComponentUId, c.InstanceName, c.DisplayName, c.PluginUrn, c.InstanceName))))
                        .Tap(SortViewModels)
                        .Tap(_ => _isModified = true);
                });

    /// <summary>
    /// The name is set before the parent is looked up, so if no parent container is found the node
    /// keeps its new name even though the handler throws. The parent is re-sorted so the renamed
    /// node's place among its siblings is worked out again.
    /// </summary>
    private void Handle(UpdateComponentName c) =>
        FindViewModelFromRoot<NewProjectTreeItemViewModel>(
            viewModel => viewModel.ProjectComponentUId == c.ComponentUId)
            .ThrowIfNone<InvalidOperationException>()
            .Tap(componentToRename => componentToRename.Name = c.NewName)
            .Bind(componentToRename => FindParentComponentContainer(componentToRename, ViewModel))
            .ThrowIfNone<InvalidOperationException>()
            .Tap(SortViewModels)
            .Tap(_ => _isModified = true);

    /// <summary>
    /// The node must exist, otherwise the handler throws. InstanceName is only written through a
    /// PouComponentViewModel.
    /// </summary>
    private void Handle(UpdateComponentInstanceName c) =>
        FindViewModelFromRoot<NewProjectTreeItemViewModel>(
                viewModel => viewModel.ProjectComponentUId == c.ComponentUId).ThrowIfNone<InvalidOperationException>()
            .Map(viewModel => viewModel as PouComponentViewModel)
            .Tap(componentToUpdate => componentToUpdate.InstanceName = c.NewInstanceName);

    private void Handle(MarkAsSaved c)
    {
        // Besides ResetTree, this is the only handler that clears the flag.
        _isModified = false;
    }

    /// <summary>
    /// The flag is not changed here: the caller's SaveAction receives it and decides what to do.
    /// Its task is returned to the bus unchanged.
    /// </summary>
    private Task Handle(SaveProjectIfModified c) => c.SaveAction(_isModified);

    private void Handle(EnableOnlineMode c)
    {
        // Every TaskViewModel in the tree is shown as running as soon as online mode starts,
        // whether or not the task is paused.
        ViewModel.IsOnlineModeEnabled = true;
        FindViewModelsFromRoot<TaskViewModel>(_ => true)
            .ForEach(task => task.IsRunning = true);
    }

    private void Handle(DisableOnlineMode c)
    {
        // Leaving online mode also clears the paused mark on every task, so no debug state carries
        // over into the next session.
        ViewModel.IsOnlineModeEnabled = false;
        FindViewModelsFromRoot<TaskViewModel>(_ => true)
            .ForEach(task => 
                     {
                         task.IsRunning = false;
                         task.IsLinkedProgramSuspended = false;
                     });
    }

    /// <summary>
    /// Matches either an AddingViewModel placeholder or a real NewProjectTreeItemViewModel with the
    /// same id, and any other view model type never matches. The node is taken out of its parent's
    /// Items, and a missing node or parent throws InvalidOperationException.
    /// </summary>
    private void Handle(RemoveComponentFromTree command) =>
        FindViewModelFromRoot<ViewModelBase>(vm => vm switch
             {
                 AddingViewModel addingViewModel => addingViewModel.ProjectComponentUId == command.ComponentUId,
                 NewProjectTreeItemViewModel newProjectTreeItemViewModel => newProjectTreeItemViewModel.ProjectComponentUId == command.ComponentUId,
                 _ => false
             })
            .ThrowIfNone<InvalidOperationException>()
            .Bind(toRemove => FindParentComponentContainer(toRemove, ViewModel).ThrowIfNone<InvalidOperationException>().Tap(
                      parent => parent.Items.Remove(toRemove)));

    /// <summary>
    /// NotAskMoreState sets the dialog's "don't ask again" state before it opens. When the dialog
    /// closes, its model is passed through Translator.From and the result goes to the command's
    /// OnClosed callback.
    /// </summary>
    private Task Handle(ShowConfirmationView command) =>
        ConfirmActionView.Show(new ConfirmActionPresenter(new ConfirmActionViewModel()
            {
                Message = command.Message,
                IsNotNeedConfirmation = command.NotAskMoreState
            }))
            .Then(model => command.OnClosed(Translator.From(model)));

    private void Handle(AddConfiguratorDeviceToTree c)
    {
        // Configurator devices are always added at the root level. Prelude.Some wraps the new node
        // so that the add, the root sort and the modified flag run in one Tap chain.
        _ = Prelude.Some(CreateConfiguratorDeviceViewModel(c.ComponentUId, c.InstanceName, c.Urn, c.DisplayName))
            .Tap(vm => ViewModel.Items.Add(vm))
            .Tap(_ => SortViewModels(ViewModel))
            .Tap(_ => _isModified = true);
    }

    /// <summary>
    /// Throws when the id does not belong to a PouComponentViewModel, the same as the unsynced
    /// handler below.
    /// </summary>
    private void Handle(MarkComponentNameAsSynced c) =>
        FindViewModelFromRoot<PouComponentViewModel>(viewModel => viewModel.ProjectComponentUId == c.ComponentUId)
            .Match(program => program.IsNameSynced = true,
                () => throw new InvalidOperationException());

    private void Handle(MarkComponentNameAsUnsynced c) =>
        FindViewModelFromRoot<PouComponentViewModel>(viewModel => viewModel.ProjectComponentUId == c.ComponentUId)
            .Match(program => program.IsNameSynced = false,
                () => throw new InvalidOperationException());

    /// <summary>
    /// Only the task whose id matches is marked as having a suspended program. The parameterless
    /// action passed to MatchAll clears IsRunning on every task in the tree, not only on the paused
    /// one.
    /// </summary>
    private void Handle(MarkTasksAsPaused c) =>
        FindViewModelFromRoot<TaskViewModel>(task => task.ProjectComponentUId == c.TaskComponentUId)
            .Tap(task => task.IsLinkedProgramSuspended = true)
            .MatchAll(() => FindViewModelsFromRoot<TaskViewModel>(_ => true)
                .ForEach(task => task.IsRunning = false));

    /// <summary>
    /// Resuming undoes the pause for all tasks at once: every task runs again and none is marked
    /// suspended.
    /// </summary>
    private void Handle(MarkTasksAsExecuting c) =>
        FindViewModelsFromRoot<TaskViewModel>(_ => true)
            .ForEach(task =>
                     {
                         task.IsRunning = true;
                         task.IsLinkedProgramSuspended = false;
                     });

    /// <summary>
    /// There is no ThrowIfNone here, unlike the other handlers, and Ignore drops the resulting
    /// option. IsLinkedToTask follows HasLinksFromTasks on the ProgramViewModel with the matching
    /// id.
    /// </summary>
    private void Handle(ChangeProgramState c) =>
        FindViewModelFromRoot<ProgramViewModel>(model => model.ProjectComponentUId == c.ComponentUId)
            .Tap(model => model.IsLinkedToTask = c.HasLinksFromTasks).Ignore();
}
