/*
 * Handles the project-tree messages that change what the tree shows. It inserts a placeholder item
 * with a generated name under a parent container, opens a dialog for choosing programs to link to
 * a task, and reverts name edits. It swaps placeholders for real items and then re-sorts the
 * container. It also builds the Modbus, TCP server and serial view models with their context
 * menus. Every lookup searches the same `ViewModel` tree, and a failed lookup throws
 * `InvalidOperationException` instead of being ignored.
 */
using System;
using System.ComponentModel;
using System.Collections.Immutable;
using System.Linq;
using System.Threading.Tasks;
using Application.Messages;
using Application.Messages.ProjectTree;
using AgentModel;
using AgentModel.Contract;
using CommunityToolkit.Mvvm.Input;
using DeviceCommunication.Messages;
using Dock.Model.Mvvm.Controls;
using FunctionalProgramming;
using BrariTix.Infrastructure.Adapters.ViewModels;
using BrariTix.Infrastructure.Adapters.ViewModels.ProjectTree;
using ProjectTree.Messages;
using UniformResourceName;
using ConnectableComponent = BrariTix.Infrastructure.Adapters.ViewModels.ProjectTree.ConnectableComponent;
using ModbusComponentViewModel = BrariTix.Infrastructure.Adapters.ViewModels.ProjectTree.ModbusComponentViewModel;
using ProgramLinkAdding = BrariTix.Infrastructure.Adapters.ViewModels.ProgramLinkAdding;
using ProgramLinkAddingViewModel = BrariTix.Infrastructure.Adapters.ViewModels.ProgramLinkAdding.ProgramLinkAddingViewModel;
using ProjectTreeMenuItemViewModel = BrariTix.Infrastructure.Adapters.ViewModels.ProjectTree.MenuItemViewModel;
using TcpServerViewModel = BrariTix.Infrastructure.Adapters.ViewModels.ProjectTree.TcpServerViewModel;
using UartViewModel = BrariTix.Infrastructure.Adapters.ViewModels.ProjectTree.UartViewModel;

namespace BrariTix.Infrastructure.Adapters.Presenters;

public sealed partial class ProjectTreePresenter : Tool, INameValidator, IAgent
{
    /// <summary>
    /// Requires the parent to exist and to be an `IComponentContainer`. Otherwise it throws before
    /// anything changes, except that the sender is recorded as `_addingComponentOrchestrator` once
    /// both checks pass.
    /// </summary>
    private void Handle(ShowAddingComponent c)
    {
        // Existing names are taken from every nested item in the whole tree, not just the parent,
        // so the generated name is unique tree-wide. The placeholder is inserted at index 0 so it
        // shows first while it is edited.
        _ = FindViewModel<NewProjectTreeItemViewModel>(ViewModel.Items, viewModel => viewModel.ProjectComponentUId == c.ParentComponentUId)
            .ThrowIfNone<InvalidOperationException>()
            .Map(viewModel => viewModel as IComponentContainer)
            .ThrowIfNone<InvalidOperationException>()
            .Tap(_ => _addingComponentOrchestrator = c.Sender.Some())
            .Bind(parent => GetNestedViewModelsFrom<NewProjectTreeItemViewModel>(ViewModel.Items).Select(item => item.Name).Some()
                .SelectMany(
                    existNames => _generateInstanceNameService.GenerateInstanceNameBy(c.TemplateName, existNames),
                    (existNames, newInstanceName) => new { existNames, newInstanceName })
                .Select(named => new { named, addingViewModel = new AddingViewModel(c.NewComponentUId, named.newInstanceName, true, c.DisplayName, c.TargetComponentId)})
                .Select(added => (parent, added.addingViewModel)))
            .ThrowIfNone<InvalidOperationException>()
            .Tap(tuple => { tuple.parent.Items.Insert(0, tuple.addingViewModel); });
    }

    private Task Handle(ShowMessageView c)
    {
        return MessageView.Show(c.Message);
    }

    /// <summary>
    /// Lists each program once and passes the names the user picked to `c.OnSuccess`. The lookup of
    /// the first `PouViewModel` throws if the tree has none.
    /// </summary>
    private Task Handle(ShowSelectProgramView c)
    {
        return FindViewModelFromRoot<PouViewModel>(_ => true).ThrowIfNone<InvalidOperationException>()
            .Map(pouViewModel => GetNestedViewModelsFrom<ProgramViewModel>([pouViewModel]))
            .Map(programs => programs.DistinctBy(p => p.InstanceName, StringComparer.OrdinalIgnoreCase)
                .Select(p => new ProgramLinkAdding.ProgramViewModel(p.InstanceName, GetLinkedToProgramTaskNames(p.InstanceName))))
            .Bind(programs => string.Format(Properties.Resources.AddProgramLinkWindowTitle, c.TaskName).Some()
                .Map(title => new ProgramLinkAddingViewModel(title, programs)))
            .Map(viewModel => new ProgramLinkAddingPresenter { AddingViewModel = viewModel })
            .Map(presenter => ProgramLinkAddingView.Show(presenter))
            .Map(selectedPrograms => selectedPrograms.Select(program => program.Name))
            .Tap(selectedProgramNames => c.OnSuccess(selectedProgramNames.ToFList()))
            .Ignore();
    }

    /// <summary>
    /// Reverts an in-progress rename. It throws if the component is missing or its view model does
    /// not implement `IEditableNameViewModel`.
    /// </summary>
    private Task Handle(CancelNameEditing c)
    {
        return FindViewModelFromRoot<NewProjectTreeItemViewModel>(vm => vm.ProjectComponentUId == c.ComponentUId)
            .Map(vm => vm as IEditableNameViewModel).IfNone(() => throw new InvalidOperationException())
            .Tap(vm => vm.EditableName = vm.OriginalName).Tap(vm => vm.IsEditing = false).Ignore();
    }

    /// <summary>
    /// Puts `newItem` at the exact position of `oldItem`. If `oldItem` is not in the container, the
    /// -1 from `IndexOf` is filtered out and the method throws.
    /// </summary>
    private static void ReplaceComponent(IComponentContainer container, ViewModelBase oldItem, ViewModelBase newItem)
    {
        Option<int>.Some(container.Items.IndexOf(oldItem))
            .Where(index => index >= 0)
            .ThrowIfNone<InvalidOperationException>()
            .Tap(index => container.Items[index] = newItem);
    }

    /// <summary>
    /// Sorts the container in place with `Move` rather than rebuilding `Items`, so existing entries
    /// keep their identity.
    /// </summary>
    private static void SortViewModels(IComponentContainer container)
    {
        // Items without `IOrderable` get `int.MaxValue - 1`, which places them after ordered
        // items. Ties fall back to `Name`, and non-`NewProjectTreeItemViewModel` items get a null
        // key, which sorts first. For [B(order 2), A(order 1)], A moves from index 1 to 0, and B
        // is then already at 1.
        container.Items
            .OrderBy(item => item is IOrderable orderable ? orderable.Order : int.MaxValue - 1)
            .ThenBy(item => (item as NewProjectTreeItemViewModel)?.Name)
            .ForEach((item, index) =>
            {
                // The sort key order is computed once before the first move, so later moves only
                // bring each item to its target slot.
                Option<int>.Some(container.Items.IndexOf(item))
                    .Where(currentIndex => currentIndex != index)
                    .Tap(currentIndex => container.Items.Move(currentIndex, index));
            });
    }

    /// <summary>
    /// Forwards agent messages and stop requests to `_self`.
    /// </summary>
    public Task Send(object message)
    {
        return _self.Send(message);
    }

    public StopWaiting Stop()
    {
        return _self.Stop();
    }

    public string Name => Agent.NameFromType<ProjectTreePresenter>();

    /// <summary>
    /// Builds a predicate that matches a link only if both its order and its name match, with the
    /// name compared case-insensitively.
    /// </summary>
    private static Func<ProgramLinkViewModel, bool> IsMatchingProgramLink(int linkOrder, string linkName)
    {
        return link => link.Order == linkOrder &&
                       string.Equals(link.Name, linkName, StringComparison.InvariantCultureIgnoreCase);
    }

    /// <summary>
    /// Swaps the placeholder with the same `ProjectComponentUId` for the finished view model,
    /// re-sorts its parent and sets `_isModified`. It throws if the placeholder or its parent
    /// container cannot be found.
    /// </summary>
    private Option<IComponentContainer> ReplaceAddingViewModel(NewProjectTreeItemViewModel newViewModel)
    {
        return FindViewModelFromRoot<AddingViewModel>(vm =>
                vm.ProjectComponentUId == newViewModel.ProjectComponentUId)
            .ThrowIfNone<InvalidOperationException>()
            .Bind(adding => FindParentComponentContainer(adding, ViewModel).ThrowIfNone<InvalidOperationException>()
                .Tap(parent =>
                {
                    ReplaceComponent(parent, adding, newViewModel);
                })
                .Tap(SortViewModels)
                .Tap(_ =>
                {
                    _isModified = true;
                }));
    }

    private ModbusComponentViewModel CreateModbusComponentViewModel(Guid modbusComponentUId, string instanceName, string displayName, Urn pluginUrn, ImmutableArray<ProjectTree.Messages.ConnectableComponentData> connectableComponents)
    {
        // The handler captures `modbusComponentUId`, so every "Add" menu entry adds its component
        // to this Modbus component.
        return Prelude.Some<Func<ConnectableComponent, Task>>(component => OnAddToContainer(component, modbusComponentUId))
            .Bind<ModbusComponentViewModel>(handler => new ModbusComponentViewModel(modbusComponentUId, instanceName, displayName, pluginUrn)
                    .Some()
                    .Tap(modbusComponent =>
                    {
                        // Builds one "Add" item per connectable component, followed by the
                        // standard items for this component.
                        modbusComponent.MenuItems = connectableComponents.Select(Translator.From)
                            .Select(component => new ProjectTreeMenuItemViewModel
                            {
                                Header = string.Format(Properties.Resources.ProjectTreeContextMenu_Add, component.DisplayName),
                                Command = new AsyncRelayCommand<ConnectableComponent>(handler, _ => !ViewModel.IsOnlineModeEnabled),
                                CommandParameter = component,
                            })
                            .Concat(CreateStandardMenuItems(modbusComponent)).ToArray().ToImmutableArray();
                    })
            ).GetOrElse(() => throw new InvalidOperationException());
    }

    /// <summary>
    /// TCP server items get only the standard menu items.
    /// </summary>
    private TcpServerViewModel CreateTcpServerViewModel(TcpServerComponent c)
    {
        return new TcpServerViewModel(c.UniqueId, c.Name, c.DisplayName, c.PluginUrn)
            .Some()
            .Tap(tcpServer => tcpServer.MenuItems = CreateStandardMenuItems(tcpServer))
            .Unwrap();
    }

    /// <summary>
    /// Serial-port items likewise get only the standard menu items.
    /// </summary>
    private UartViewModel CreateUartViewModel(Guid componentUId, string instanceName, string displayName, Urn pluginUrn)
    {
        return new UartViewModel(componentUId, instanceName, displayName, pluginUrn)
            .Some()
            .Tap(uart => uart.MenuItems = CreateStandardMenuItems(uart))
            .Unwrap();
    }
}
