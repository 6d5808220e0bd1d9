/*
 * Keeps the project tree's view models in step with component, task and rename messages. An added
 * component is built into its concrete view model, which replaces the placeholder "adding" item
 * carrying the same component id inside that item's parent container. Structural changes re-sort
 * that container and set the shared `_isModified` flag, which the save messages read and clear.
 * Sorting and replacement work in place on the container's `Items` collection. Online-mode
 * messages only toggle a flag on the root view model, and `Send` and `Stop` forward to `_self`.
 */
using System;
using System.Collections.Immutable;
using System.Diagnostics.Contracts;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using AgentModel;
using AgentModel.Contract;
using Application.Messages;
using Application.Messages.ProjectTree;
using CommunityToolkit.Mvvm.Input;
using Dock.Model.Mvvm.Controls;
using FunctionalProgramming;
using MessageSystem.Contracts;
using BrariTix.Infrastructure.Adapters.Messages.ProjectTree;
using BrariTix.Infrastructure.Adapters.ViewModels;
using BrariTix.Infrastructure.Adapters.ViewModels.ProjectTree;
using BrariTix.Infrastructure.Properties;
using ProjectTree.Messages;
using ProjectTree.Messages.Events;
using UniformResourceName;

using static AgentModel.Agent;
using static FunctionalProgramming.Prelude;
using static FunctionalProgramming.TaskEx;
using static BrariTix.Infrastructure.Adapters.Presenters.SubMenuFactory;

using ConnectableComponent = BrariTix.Infrastructure.Adapters.ViewModels.ProjectTree.ConnectableComponent;
using DeviceViewModel = BrariTix.Infrastructure.Adapters.ViewModels.ProjectTree.DeviceViewModel;
using IComponentContainer = BrariTix.Infrastructure.Adapters.ViewModels.ProjectTree.IComponentContainer;
using IMenuItemViewModel = BrariTix.Infrastructure.Adapters.ViewModels.ProjectTree.IMenuItemViewModel;
using MenuItemViewModel = BrariTix.Infrastructure.Adapters.ViewModels.ProjectTree.MenuItemViewModel;
using ModbusComponentViewModel = BrariTix.Infrastructure.Adapters.ViewModels.ProjectTree.ModbusComponentViewModel;
using NewProjectTreeItemViewModel = BrariTix.Infrastructure.Adapters.ViewModels.ProjectTree.NewProjectTreeItemViewModel;
using ProgramLink = ProjectTree.Messages.ProgramLink;
using ProgramLinkViewModel = BrariTix.Infrastructure.Adapters.ViewModels.ProjectTree.ProgramLinkViewModel;
using ProgramViewModel = BrariTix.Infrastructure.Adapters.ViewModels.ProjectTree.ProgramViewModel;
using ProgramComponent = ProjectTree.Messages.ProgramComponent;
using ProjectViewModel = BrariTix.Infrastructure.Adapters.ViewModels.ProjectTree.ProjectViewModel;
using ProjectComponent = ProjectTree.Messages.ProjectComponent;
using StopWaiting = AgentModel.Contract.StopWaiting;
using TaskComponent = ProjectTree.Messages.TaskComponent;
using TaskManagerViewModel = BrariTix.Infrastructure.Adapters.ViewModels.ProjectTree.TaskManagerViewModel;
using TaskViewModel = BrariTix.Infrastructure.Adapters.ViewModels.ProjectTree.TaskViewModel;
using ViewModelBase = BrariTix.Infrastructure.Adapters.ViewModels.ViewModelBase;

namespace BrariTix.Infrastructure.Adapters.Presenters;

public sealed partial class ProjectTreePresenter : Tool, INameValidator, IAgent
{
    /// <summary>
    /// Picks a view model factory by the runtime type of the event's component and wraps the
    /// resulting option with `Return`; a component type not listed here throws
    /// `NotSupportedException`.
    /// </summary>
    private Task Handle(ComponentAddedEvent ev)
    {
        ProjectComponent eventComponent = ev.Component;
        switch (eventComponent)
        {
            // Needs some device whose `CommunicationsComponent` is not null, or it throws. If that
            // device's value matches, the new view model wraps it; otherwise
            // `CreatesetCommunicationsComponentViewModel` builds one. Unlike the other branches,
            // this one does not go through `ReplaceAddingViewModel`.
            case CommunicationsComponent comp:
                return Return(FindViewModelFromRoot<DeviceViewModel>(device => device.CommunicationsComponent is not null)
                    .Match<Option<CommunicationViewModel>>
                    (device => device.CommunicationsComponent.Match<Option<CommunicationViewModel>>
                             (communication => Some(new CommunicationViewModel(comp.UniqueId, comp.InstanceName, comp.DisplayName, comp.PluginUrn, communication))
                             , () => CreatesetCommunicationsComponentViewModel(comp)),
                        () => throw new InvalidOperationException()));
            // The master's overflow text is formatted with its limit only when `MaxCount` has a
            // value; for example, a limit of 4 puts 4 into the resource string. With no limit, the
            // text is empty.
            case ModbusMasterComponent modbusMasterComponent:
                return Return(ReplaceAddingViewModel
                (CreateModbusComponentViewModel(modbusMasterComponent.UniqueId, modbusMasterComponent.InstanceName, modbusMasterComponent.DisplayName,
                             modbusMasterComponent.PluginUrn, modbusMasterComponent.MaxCount.AsOption(),
                        modbusMasterComponent.ConnectableComponents, modbusMasterComponent.MaxCount.AsOption().Match
                        (max => string.Format(Resources.CannotAddModbusSlaveDeviceDueLimit, max), () => string.Empty))));
            // The slave's overflow text is always formatted with its instance name, whether or not
            // `MaxCount` has a value.
            case ModbusSlaveComponent modbusSlaveComponent:
                return Return(ReplaceAddingViewModel
                (CreateModbusComponentViewModel(modbusSlaveComponent.UniqueId, modbusSlaveComponent.InstanceName, modbusSlaveComponent.DisplayName,
                             modbusSlaveComponent.PluginUrn, modbusSlaveComponent.MaxCount.AsOption(), modbusSlaveComponent.ConnectableComponents
                             , string.Format(Resources.CannotAddNetworkInterfaceDueLimit, modbusSlaveComponent.InstanceName))));
            // These component types each have a dedicated factory, and their results then replace
            // the placeholder the same way.
            case ModbusSlaveDeviceComponent modbusSlaveDeviceComponent:
                return Return(ReplaceAddingViewModel(CreateModbusSlaveDeviceViewModel(modbusSlaveDeviceComponent)));
            case TcpServerComponent tcpServerComponent:
                return Return(ReplaceAddingViewModel(CreateTcpServerViewModel(tcpServerComponent)));
            case UartComponent uartComponent:
                return Return(ReplaceAddingViewModel(CreateUartViewModel(uartComponent)));
            case TaskComponent taskComponent:
                return Return(ReplaceAddingViewModel(CreateTaskViewModel(taskComponent)));
            default:
                throw new NotSupportedException();
        }
    }

    /// <summary>
    /// If a placeholder with the task's id exists, the new `TaskViewModel` takes its place in the
    /// parent. Otherwise the task is appended to the task manager whose id is `TaskManagerUId`.
    /// Either path sorts the affected container and marks the project modified, and it throws when
    /// the parent or the task manager is not found.
    /// </summary>
    private void Handle(AddTaskToTree c) => FindViewModelFromRoot<AddingViewModel>(viewModel => viewModel.ProjectComponentUId == c.ComponentUId)
        .Match(adding => FindParentComponentContainer(adding, ViewModel)
            .OrElse(() => throw new InvalidOperationException())
            .Tap(parent => ReplaceComponent(parent, adding, new TaskViewModel(c.ComponentUId, c.InstanceName, c.DisplayName, c.PluginUrn, c.MaxConnectableComponentsCount, null)))
            .Tap(SortViewModels)
            .Tap(_ => _isModified = true),
        () => FindViewModelFromRoot<TaskManagerViewModel>(vm => vm.ProjectComponentUId == c.TaskManagerUId)
            .OrElse(() => throw new InvalidOperationException())
            .Tap(taskManager => taskManager.Items.Add(new TaskViewModel(c.ComponentUId, c.InstanceName, c.DisplayName, c.PluginUrn, c.MaxConnectableComponentsCount, null)))
            .Tap(SortViewModels)
            .Tap(_ => _isModified = true));

    /// <summary>
    /// The name is set before the parent is sorted, so ordering by name sees the new name. Renaming
    /// a program clears its linked task ids. A missing item or parent throws.
    /// </summary>
    private void Handle(UpdateComponentName c) =>
        FindViewModelFromRoot<NewProjectTreeItemViewModel>(viewModel => viewModel.ProjectComponentUId == c.ComponentUId)
            .Match(
                componentToRename => Some(componentToRename)
                    .Tap(_ => componentToRename.Name = c.NewName)
                    .Bind(_ => FindParentComponentContainer(componentToRename, ViewModel))
                    .OrElse(() => throw new InvalidOperationException())
                    .Tap(_ =>
                    {
                        if (componentToRename is ProgramViewModel program) program.LinkedTaskComponentUIds.Clear();
                    }),
                () => throw new InvalidOperationException())
            .Tap(SortViewModels)
            .Tap(_ => _isModified = true);
    /// <summary>
    /// Only this message clears the flag; `SaveProjectIfModified` hands the flag to the save action
    /// and leaves it unchanged.
    /// </summary>
    private void Handle(MarkAsSaved c) => _isModified = false;
    private Task Handle(SaveProjectIfModified c) => c.SaveAction(_isModified);

    private void Handle(EnableOnlineMode c) => ViewModel.IsOnlineModeEnabled = true;
    private void Handle(DisableOnlineMode c) => ViewModel.IsOnlineModeEnabled = false;

    /// <summary>
    /// Assigning at the found index keeps the new item in the old item's position. An index of -1,
    /// meaning the old item is absent, throws `InvalidOperationException`.
    /// </summary>
    private static void ReplaceComponent(IComponentContainer container, ViewModelBase oldItem, ViewModelBase newItem) => Some(container.Items.IndexOf(oldItem))
        .Where(index => index >= 0).OrElse(() => throw new InvalidOperationException())
        .Tap(index => container.Items[index] = newItem);

    /// <summary>
    /// Items implementing `IOrderable` come first, ordered by `Order`, and all other items follow,
    /// ordered by `Name`. Every item must cast to `NewProjectTreeItemViewModel`.
    /// </summary>
    private static void SortViewModels(IComponentContainer container) => Some(container.Items.OfType<IOrderable>().OrderBy(item => item.Order)
                .Cast<NewProjectTreeItemViewModel>().ToArray())
        .Map(orderable => orderable.Concat(container.Items.Except(orderable).Cast<NewProjectTreeItemViewModel>().OrderBy(item => item.Name)).ToList())
        .Tap(sortedItems =>
        {
            // Moving items in place keeps the existing collection instance instead of assigning a
            // new one. For example, with `Items` as [B, A] and `sortedItems` as [A, B], step 0
            // finds A at 1 and moves it to 0, and step 1 finds B already at 1. Earlier slots are
            // final, so each item is found at index i or later.
            for (int i = 0; i < sortedItems.Count; i++)
            {
                int originalIndex = container.Items.IndexOf(sortedItems[i]);
                if (originalIndex != i) container.Items.Move(originalIndex, i);
            }
        })
        .Ignore();

    /// <summary>
    /// `Send` and `Stop` forward to `_self`.
    /// </summary>
    public Task Send(object message) => _self.Send(message);

    public StopWaiting Stop() => _self.Stop();

    public string Name => NameFromType<ProjectTreePresenter>();

    /// <summary>
    /// A link matches only when both the order and the program name agree; names are compared
    /// ignoring case under the invariant culture.
    /// </summary>
    private static bool IsMatchingProgramLink(ProgramLinkViewModel link, int programOrder, string programName) =>
        link.Order == programOrder && EqualsProgramNames(link.ProgramName, programName);

    private static bool EqualsProgramNames(string a, string b) => string.Equals(a, b, StringComparison.InvariantCultureIgnoreCase);

    /// <summary>
    /// Looks up the program by name, ignoring case, and adds the task id only if it is not already
    /// listed, so ids are never duplicated. If no program has that name, nothing happens.
    /// </summary>
    private void TryAddTaskReferenceToProgram(string programName, Guid taskComponentUId) => FindViewModelFromRoot<ProgramViewModel>(p => string.Equals(p.Name, programName, StringComparison.InvariantCultureIgnoreCase))
        .Match(program =>
            {
                if (!program.LinkedTaskComponentUIds.Contains(taskComponentUId)) program.LinkedTaskComponentUIds.Add(taskComponentUId);
            },
            () => { });

    /// <summary>
    /// Finds the placeholder with the new view model's component id, swaps it in its parent, sorts
    /// the parent, marks the project modified and returns the parent. A missing placeholder or
    /// parent throws.
    /// </summary>
    private Option<IComponentContainer> ReplaceAddingViewModel(NewProjectTreeItemViewModel newViewModel) =>
        FindViewModelFromRoot<AddingViewModel>(vm => vm.ProjectComponentUId == newViewModel.ProjectComponentUId).Match(
            adding => FindParentComponentContainer(adding, ViewModel)
                    .OrElse(() => throw new InvalidOperationException())
                    .Tap(parent => ReplaceComponent(parent, adding, newViewModel))
                    .Tap(SortViewModels)
                    .Tap(_ => _isModified = true),
            () => throw new InvalidOperationException());

    /// <summary>
    /// One handler, closing over the Modbus id and the overflow message, is shared by every "Add"
    /// menu item. One such item is built per connectable component, after translation through
    /// `Translator.From`, and passes that component as the command parameter. The standard menu
    /// items follow the "Add" items.
    /// </summary>
    private ModbusComponentViewModel CreateModbusComponentViewModel(Guid modbusComponentUId, string instanceName, string? displayName,
        Urn pluginUrn, Option<int> maxCount, ImmutableArray<global::ProjectTree.Messages.ConnectableComponent> connectableComponents, string overFlowMessage) =>
        Some<Func<ConnectableComponent, Task>>(component => OnAddToModbusComponent(component, modbusComponentUId, overFlowMessage))
            .Bind(handler => Some(new ModbusComponentViewModel(modbusComponentUId, instanceName, displayName, pluginUrn, maxCount))
                .Tap(modbusComponent => modbusComponent.MenuItems =
                    [
                        ..connectableComponents.Select(Translator.From).Select(component =>
                            new MenuItemViewModel
                            {
                                Header = string.Format(Properties.Resources.ProjectTreeContextMenu_Add, component.DisplayName),
                                Command = new AsyncRelayCommand<ConnectableComponent>(handler),
                                CommandParameter = component
                            }),
                    ..CreateStandardMenuItems(modbusComponent)
                    ]))
            .GetOrElse(() => throw new InvalidOperationException());
}
