/*
 * Builds the project tree view models for Modbus slave devices, communications, tasks, program
 * units and configurator devices, and fills each one's context menu. Most factories create the
 * item, wrap it with Prelude.Some, set MenuItems inside Tap and then Unwrap it, so the caller gets
 * back the same instance with its menu already filled. Editable items share the edit, rename and
 * remove entries from CreateStandardMenuItems. Tasks and program units put their own entries
 * before those three, and Modbus slaves add theirs after them. Add-component and tag-import
 * commands check ViewModel.IsOnlineModeEnabled each time their availability is evaluated, so they
 * switch off whenever online mode turns on.
 */
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Threading;
using CommunityToolkit.Mvvm.Input;
using DeviceCommunication.Messages;
using Dock.Model.Mvvm.Controls;
using FunctionalProgramming;
using MessageBus;
using BrariTix.Infrastructure.Adapters.Messages.ProjectTree;
using BrariTix.Infrastructure.Adapters.ViewModels.ProjectTree;
using BrariTix.Infrastructure.Adapters.ViewModels.ProjectTree.ModbusMaster;
using BrariTix.Infrastructure.Properties;
using System;
using System.Collections.Immutable;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using UniformResourceName;
using PouType = BrariTix.Infrastructure.Adapters.Messages.ProjectTree.PouType;
using AgentModel.Contract;
using AgentModel.Implementations.Saga.Workflows;
using Application;
using AgentModel.Implementations.Saga;
using Ninject;
using BrariTix.Infrastructure.Adapters.ViewModels.ProgramLinkAdding;
using Serilog;
using ProjectTree.Messages;

namespace BrariTix.Infrastructure.Adapters.Presenters;

public sealed partial class ProjectTreePresenter : Tool, INameValidator, IAgent
{
    /// <summary>
    /// Gives a Modbus slave the three standard entries plus a fourth, last entry that imports a tag
    /// map. That import command passes the slave itself to OnImportTagsCommand.
    /// </summary>
    private BrariTix.Infrastructure.Adapters.ViewModels.ProjectTree.ModbusMaster.SlaveDeviceViewModel CreateModbusSlaveDeviceViewModel(Guid componentUId, string instanceName, string displayName, Urn pluginUrn)
    {
        return Prelude.Some(new BrariTix.Infrastructure.Adapters.ViewModels.ProjectTree.ModbusMaster.SlaveDeviceViewModel(componentUId, instanceName, displayName, pluginUrn))
            .Tap(modbusSlaveDevice =>
            {
                // ImmutableArray.Add returns a new array and leaves the original unchanged, so the
                // result must be assigned back. The menu ends up as edit, rename, remove, then
                // import.
                modbusSlaveDevice.MenuItems = CreateStandardMenuItems(modbusSlaveDevice)
                    .Add(new BrariTix.Infrastructure.Adapters.ViewModels.ProjectTree.MenuItemViewModel
                    {
                        Header = Resources.ImportTagMapFromExternalDevice,
                        Command = new AsyncRelayCommand<BrariTix.Infrastructure.Adapters.ViewModels.ProjectTree.ModbusMaster.SlaveDeviceViewModel>(OnImportTagsCommand, _ => !ViewModel.IsOnlineModeEnabled),
                        CommandParameter = modbusSlaveDevice
                    });
            })
            .Unwrap();
    }

    /// <summary>
    /// A communication gets no standard entries. Its menu has one "Add" entry for each connectable
    /// component, after that component is passed through Translator.From. If ConnectableComponents
    /// is empty, the menu is empty.
    /// </summary>
    private BrariTix.Infrastructure.Adapters.ViewModels.ProjectTree.CommunicationViewModel CreateCommunicationViewModel(CommunicationsComponent c)
    {
        return new BrariTix.Infrastructure.Adapters.ViewModels.ProjectTree.CommunicationViewModel(c.UniqueId, c.Name, c.ConnectableComponents.Select(Translator.From).Select(connectableComponent => new BrariTix.Infrastructure.Adapters.ViewModels.ProjectTree.MenuItemViewModel
        {
            Header = string.Format(Resources.ProjectTreeContextMenu_Add, connectableComponent.DisplayName),
            Command = new AsyncRelayCommand<BrariTix.Infrastructure.Adapters.ViewModels.ProjectTree.ConnectableComponent>(component => OnAddToContainer(component, c.UniqueId), _ => !ViewModel.IsOnlineModeEnabled),
            CommandParameter = connectableComponent
        }).ToArray().ToImmutableArray());
    }

    /// <summary>
    /// A communications component that offers components to add becomes a communications folder
    /// of the device; one that offers none becomes a Modbus node.
    /// </summary>
    private Option<NewProjectTreeItemViewModel> CreateNewCommunicationViewModel(CommunicationsComponent c, DeviceViewModel device) =>
        c.ConnectableComponents.IsDefaultOrEmpty ? Prelude.None : CreateCommunicationViewModel(c);

    private Option<NewProjectTreeItemViewModel> CreateNewModbusViewModel(CommunicationsComponent c, DeviceViewModel device) =>
        CreateModbusComponentViewModel(c.UniqueId, c.Name, c.DisplayName, c.PluginUrn, c.ConnectableComponents.IsDefault ? [] : c.ConnectableComponents);

    /// <summary>
    /// Builds a task whose menu puts the program-link entry first, ahead of the standard three,
    /// giving four entries in all.
    /// </summary>
    private BrariTix.Infrastructure.Adapters.ViewModels.ProjectTree.TaskViewModel CreateTaskViewModel(TaskComponent c)
    {
        return Prelude.Some(new BrariTix.Infrastructure.Adapters.ViewModels.ProjectTree.TaskViewModel(
                uniqueId: c.UniqueId,
                name: c.Name,
                displayName: c.DisplayName,
                pluginUrn: c.PluginUrn))
            .Tap(task =>
            {
                task.MenuItems =
                [
                    new BrariTix.Infrastructure.Adapters.ViewModels.ProjectTree.MenuItemViewModel
                    {
                        // The task view model is the command parameter, so AddProgramLinkToTask
                        // receives the task that was right-clicked. Unlike add and import, this
                        // entry has no online-mode check here.
                        Header = Resources.AddProgramLinkMenuItem,
                        Command = AddProgramLinkToTask,
                        CommandParameter = task
                    },
                    ..CreateStandardMenuItems(task)
                ];
            })
            .Unwrap();
    }

    private BrariTix.Infrastructure.Adapters.ViewModels.ProjectTree.PouComponentViewModel CreatePouComponentViewModel(Guid componentUId, string name, string displayName, Urn pluginUrn, PouType type, string instanceName)
    {
        // Only Program, Function and FunctionBlock are handled; any other PouType throws
        // NotSupportedException before a menu is built. Only programs get IsLinkedToTask, and its
        // value is computed once, when the view model is created.
        BrariTix.Infrastructure.Adapters.ViewModels.ProjectTree.PouComponentViewModel pouComponent = type switch
        {
            PouType.Program => new BrariTix.Infrastructure.Adapters.ViewModels.ProjectTree.ProgramViewModel(componentUId, name, displayName, pluginUrn, instanceName) { IsLinkedToTask = IsProgramLinkedToTask(instanceName) },
            PouType.Function => new BrariTix.Infrastructure.Adapters.ViewModels.ProjectTree.FunctionViewModel(componentUId, name, displayName, pluginUrn, instanceName),
            PouType.FunctionBlock => new BrariTix.Infrastructure.Adapters.ViewModels.ProjectTree.FunctionBlockViewModel(componentUId, name, displayName, pluginUrn, instanceName),
            _ => throw new NotSupportedException()
        };
            
        return Prelude.Some(pouComponent)
            .Tap(component =>
            {
                // Program units get five entries: sync the name from the tree, sync the name from
                // the editor, then edit, rename and remove. Every entry receives the same
                // component as its parameter.
                component.MenuItems =
                [
                    new BrariTix.Infrastructure.Adapters.ViewModels.ProjectTree.MenuItemViewModel
                    {
                        Header = Resources.SyncComponentNameFromTreeMenuItem,
                        Command = SyncComponentNameCommand,
                        CommandParameter = component
                    },
                    new BrariTix.Infrastructure.Adapters.ViewModels.ProjectTree.MenuItemViewModel
                    {
                        Header = Resources.SyncComponentNameFromEditorMenuItem,
                        Command = ChangeFileNameByComponentNameCommand,
                        CommandParameter = component
                    },
                    ..CreateStandardMenuItems(component)
                ];
            })
            .Unwrap();
    }

    /// <summary>
    /// Searches the tree from its root for a program link whose Name matches the instance name,
    /// ignoring case. For example, "Main" matches a link named "MAIN" and the method returns true.
    /// With no links in the tree it returns false.
    /// </summary>
    private bool IsProgramLinkedToTask(string programInstanceName)
    {
        return FindViewModelsFromRoot<ProgramLinkViewModel>(programLink => string.Equals(programInstanceName, programLink.Name, StringComparison.OrdinalIgnoreCase)).Any();
    }

    /// <summary>
    /// Configurator devices get only the three standard entries, with no extra actions.
    /// </summary>
    private ConfiguratorDeviceViewModel CreateConfiguratorDeviceViewModel(Guid componentUId, string instanceName, Urn urn, string displayName)
    {
        return Prelude.Some(new ConfiguratorDeviceViewModel(componentUId, instanceName, urn, displayName))
            .Tap(component => { component.MenuItems = CreateStandardMenuItems(component); })
            .Unwrap();
    }

    /// <summary>
    /// Each call builds three new MenuItemViewModel objects, so no two tree items share menu
    /// entries. The commands themselves are shared across items and tell the items apart by their
    /// CommandParameter. Enter, F2 and Delete are set as the input gesture of edit, rename and
    /// remove in that order, and the item-specific factories keep this order when they add their
    /// own entries.
    /// </summary>
    private ImmutableArray<BrariTix.Infrastructure.Adapters.ViewModels.ProjectTree.MenuItemViewModel> CreateStandardMenuItems(NewProjectTreeItemViewModel projectTreeItem)
    {
        return ImmutableArray.Create(
            new BrariTix.Infrastructure.Adapters.ViewModels.ProjectTree.MenuItemViewModel
            {
                Header = Resources.EditProjectComponentMenuItem,
                Command = EditProjectComponentCommand,
                CommandParameter = projectTreeItem,
                InputGesture = new Avalonia.Input.KeyGesture(Avalonia.Input.Key.Enter)
            },
            new BrariTix.Infrastructure.Adapters.ViewModels.ProjectTree.MenuItemViewModel
            {
                Header = Resources.RenameProjectComponentMenuItem,
                Command = RenameComponentCommand,
                CommandParameter = projectTreeItem,
                InputGesture = new Avalonia.Input.KeyGesture(Avalonia.Input.Key.F2)
            },
            new BrariTix.Infrastructure.Adapters.ViewModels.ProjectTree.MenuItemViewModel
            {
                Header = Resources.ProjectTree_Remove,
                Command = RemoveComponentCommand,
                CommandParameter = projectTreeItem,
                InputGesture = new Avalonia.Input.KeyGesture(Avalonia.Input.Key.Delete)
            }
        );
    }

    /// <summary>
    /// The communication argument is never used: any change to any communication just sets the
    /// shared _isModified flag, and nothing in this method clears it.
    /// </summary>
    private void OnCommunicationModified(BrariTix.Infrastructure.Adapters.ViewModels.ProjectTree.CommunicationViewModel communication)
    {
        _isModified = true;
    }
}
