/*
 * Builds the project tree's view models from component descriptions and gives each one a context
 * menu. Most factories first construct the view model and then attach menu items, because every
 * item passes the finished view model as its command parameter. Program, function and function
 * block items get a menu without rename, and most other items get edit, rename and remove. Every
 * can-execute predicate here returns false while online mode is enabled, so the menus are disabled
 * in that mode.
 */
using AgentModel.Contract;
using Avalonia.Input;
using Dock.Model.Mvvm.Controls;
using FunctionalProgramming;
using BrariTix.Infrastructure.Adapters.ViewModels;
using BrariTix.Infrastructure.Adapters.ViewModels.ProjectTree;
using BrariTix.Infrastructure.Properties;
using ProjectTree.Messages;
using System;
using System.Collections.Immutable;
using System.Linq;
using System.Text;
using UniformResourceName;

namespace BrariTix.Infrastructure.Adapters.Presenters;

public sealed partial class ProjectTreePresenter : Tool, INameValidator, IAgent
{
    /// <summary>
    /// The view model is wrapped only so that Tap can assign its menu, which has to reference the
    /// instance itself, before the value is taken back out.
    /// </summary>
    private TcpServerViewModel CreateTcpServerViewModel(TcpServerComponent c) =>
        new TcpServerViewModel(c.UniqueId, c.InstanceName, c.DisplayName, c.PluginUrn).Some().Tap(tcpServer => tcpServer.MenuItems = CreateStandardMenuItems(tcpServer)).Unwrap();

    private UartViewModel CreateUartViewModel(UartComponent c) =>
        new UartViewModel(c.UniqueId, c.InstanceName, c.DisplayName, c.PluginUrn).Some().Tap(uart => uart.MenuItems = CreateStandardMenuItems(uart)).Unwrap();

    private ModbusSlaveDeviceViewModel CreateModbusSlaveDeviceViewModel(ModbusSlaveDeviceComponent c) =>
        new ModbusSlaveDeviceViewModel(c.UniqueId, c.InstanceName, c.DisplayName, c.PluginUrn).Some().Tap(modbusSlaveDevice => modbusSlaveDevice.MenuItems = CreateStandardMenuItems(modbusSlaveDevice)).Unwrap();

    /// <summary>
    /// Each connectable component becomes one menu item that calls OnAddToCommunication with that
    /// component and this communication's UniqueId. Its can-execute check reads online mode each
    /// time it is evaluated. MaxCount is passed on as an option.
    /// </summary>
    private CommunicationViewModel CreateCommunicationViewModel(CommunicationsComponent c) =>
        new CommunicationViewModel(c.UniqueId, c.InstanceName,
            c.ConnectableComponents.Select(Translator.From).Select(connectableComponent => new MenuItemViewModel
            {
                Header = connectableComponent.DisplayName.ToString(),
                Command = new CommunityToolkit.Mvvm.Input.AsyncRelayCommand<ViewModels.ProjectTree.ConnectableComponent>(
                    component => OnAddToCommunication(component, c.UniqueId), _ => !ViewModel.IsOnlineModeEnabled),
                CommandParameter = connectableComponent
            }).ToArray().ToImmutableArray<MenuItemViewModel>(), c.MaxCount.AsOption());

    /// <summary>
    /// A task's menu puts the program link item first and then spreads in the edit, rename and
    /// remove items, giving four entries.
    /// </summary>
    private TaskViewModel CreateTaskViewModel(TaskComponent c) =>
        new TaskViewModel(c.UniqueId, c.InstanceName, c.DisplayName, c.PluginUrn,
                c.MaxConnectableComponentsCount.AsOption())
            .Some()
            .Tap(task => task.MenuItems =
            [
                new()
                    {
                        Header = Resources.AddProgramLinkMenuItem,
                        Command = AddProgramLinkToTask,
                        CommandParameter = task
                    },
                    .. CreateStandardMenuItems(task),
            ])
            .ValueOrThrow(() => new InvalidOperationException());

    /// <summary>
    /// Programs get their own view model and no icon argument, while functions and function blocks
    /// share one view model type and differ only in their icon resource. Any other PouType throws
    /// NotSupportedException.
    /// </summary>
    private NewProjectTreeItemViewModel CreatePouComponentViewModel(Guid componentUId, string instanceName, string displayName, Urn pluginUrn, PouType type) =>
        type switch
        {
            PouType.Program => CreateProgramViewModel(componentUId, instanceName, displayName, pluginUrn),
            PouType.Function => CreateProjectComponentViewModel(componentUId, instanceName, displayName, pluginUrn, Resources.ProjectTreeItemIcon_Function),
            PouType.FunctionBlock => CreateProjectComponentViewModel(componentUId, instanceName, displayName, pluginUrn, Resources.ProjectTreeItemIcon_FunctionBlock),
            _ => throw new NotSupportedException()
        };

    private ProgramViewModel CreateProgramViewModel(Guid componentUId, string instanceName, string displayName, Urn pluginUrn) =>
        new ProgramViewModel(componentUId, instanceName, displayName, pluginUrn).Some()
            .Tap(program => program.MenuItems = CreateMenuItemsWithoutRename(program))
            .ValueOrThrow(static () => throw new InvalidOperationException());

    /// <summary>
    /// The icon resource string is encoded as UTF-8 bytes before Translator.To converts it for the
    /// view model.
    /// </summary>
    private NewProjectComponentViewModel CreateProjectComponentViewModel(Guid componentUId, string instanceName, string displayName, Urn pluginUrn, string iconSource) =>
        new NewProjectComponentViewModel(componentUId, instanceName, displayName, pluginUrn,
                Translator.To(Encoding.UTF8.GetBytes(iconSource).ToImmutableArray()))
            .Some()
            .Tap(component => component.MenuItems = CreateMenuItemsWithoutRename(component))
            .ValueOrThrow(static () => throw new InvalidOperationException());

    /// <summary>
    /// This menu matches CreateStandardMenuItems except that the F2 rename entry is left out, so
    /// these items get only Enter for edit and Delete for remove.
    /// </summary>
    private ImmutableArray<MenuItemViewModel> CreateMenuItemsWithoutRename(NewProjectTreeItemViewModel projectTreeItem) =>
        [
            new()
            {
                Header = Resources.EditProjectComponentMenuItem,
                Command = EditProjectComponentCommand,
                CommandParameter = projectTreeItem,
                InputGesture = new KeyGesture(Key.Enter)
            },
            new()
            {
                Header = Resources.ProjectTree_Remove,
                Command = RemoveComponentCommand,
                CommandParameter = projectTreeItem,
                InputGesture = new KeyGesture(Key.Delete)
            }
        ];

    /// <summary>
    /// The gestures here are only shown on the menu items. Order matters for display: edit, rename,
    /// remove.
    /// </summary>
    private ImmutableArray<MenuItemViewModel> CreateStandardMenuItems(NewProjectTreeItemViewModel projectTreeItem) =>
        [
            new()
            {
                Header = Resources.EditProjectComponentMenuItem,
                Command = EditProjectComponentCommand,
                CommandParameter = projectTreeItem,
                InputGesture = new KeyGesture(Key.Enter)
            },
            new()
            {
                Header = Resources.RenameProjectComponentMenuItem,
                Command = RenameComponentCommand,
                CommandParameter = projectTreeItem,
                InputGesture = new KeyGesture(Key.F2)
            },
            new()
            {
                Header = Resources.ProjectTree_Remove,
                Command = RemoveComponentCommand,
                CommandParameter = projectTreeItem,
                InputGesture = new KeyGesture(Key.Delete)
            }
        ];

    private bool CanEditComponent(IEditableNameViewModel _) => !ViewModel.IsOnlineModeEnabled;

    private bool CanRenameComponent(IEditableNameViewModel _) => !ViewModel.IsOnlineModeEnabled;

    private bool CanAddProgramLinkToTask(TaskViewModel _) => !ViewModel.IsOnlineModeEnabled;

    /// <summary>
    /// The pattern returns false only for a NewProjectTreeItemViewModel whose IsRemovable is false.
    /// For example, when online mode is off, a task with IsRemovable true can be removed, and so
    /// can any view model that is not a tree item.
    /// </summary>
    private bool CanRemoveComponent(ViewModelBase vm) =>
        !ViewModel.IsOnlineModeEnabled && vm is not NewProjectTreeItemViewModel { IsRemovable: false };

    private bool CanLoadCommunicationAsync(IEditableNameViewModel _) => !ViewModel.IsOnlineModeEnabled;

    /// <summary>
    /// The argument is ignored, so every selection change marks the project as modified, even one
    /// that restores an earlier selection.
    /// </summary>
    private void HandleCommunicationConnectableComponentSelectionChanged(CommunicationViewModel _) => _isModified = true;
}
