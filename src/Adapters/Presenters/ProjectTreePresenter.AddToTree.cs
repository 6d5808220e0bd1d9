/*
 * Message handlers that change the project tree view model. Each handler takes a command message,
 * finds its target node by searching from the root, and builds or updates view models. It then
 * attaches children and menu items, re-sorts the affected container and sets _isModified to mark
 * the project as changed. Lookups that must succeed throw InvalidOperationException when nothing
 * matches, so a message that arrives before its parent node exists fails instead of being dropped.
 * The steps are chained as Option pipelines of Tap calls, so the order of the chain is the order
 * of the side effects.
 */
using System;
using System.Collections.Immutable;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Input;
using AgentModel.Contract;
using Application;
using Application.Messages.ProjectTree;
using Avalonia.Input;
using CommunityToolkit.Mvvm.Input;
using Dock.Model.Mvvm.Controls;
using FunctionalProgramming;
using MessageBus;
using BrariTix.Infrastructure.Adapters.Messages.ProjectTree;
using BrariTix.Infrastructure.Adapters.ViewModels.ProjectTree;
using BrariTix.Infrastructure.Properties;
using UniformResourceName;
using static FunctionalProgramming.Prelude;

namespace BrariTix.Infrastructure.Adapters.Presenters;

public sealed partial class ProjectTreePresenter : Tool, IAgent, INameValidator
{
    private void Handle(AddDeviceToTree c)
    {
        // The library manager and the device are built together in one query over Some, so the
        // steps below always work on both.
        _ = (from libraryManager in Some(new LibraryManagerViewModel(
                    int.MaxValue,
                    Resources.ProjectTreeItem_LibraryManager,
                    new(LibraryManagerExtension.LibraryManagerNid, "library_manager.extension")))
                let deviceViewModel = new DeviceViewModel(
                    c.ComponentUId,
                    c.InstanceName,
                    c.ModificationName,
                    c.PluginUrn,
                    c.ConnectionSettingsPluginUrn,
                    c.ConnectionSettingsUId)
                select (libraryManager, deviceViewModel))
            .Tap(tuple =>
            {
                // The library manager gets a single Edit entry that passes the node itself to
                // EditLibraryManagerCommand and uses Enter as its shortcut.
                tuple.libraryManager.MenuItems = ImmutableArray.Create(
                    new MenuItemViewModel()
                    {
                        Header = Resources.EditProjectComponentMenuItem,
                        Command = EditLibraryManagerCommand,
                        CommandParameter = tuple.libraryManager,
                        InputGesture = new(Key.Enter),
                    });
            })
            .Tap(tuple =>
            {
                // The library manager becomes the device's child before the device is placed in
                // the tree.
                tuple.deviceViewModel.Items.Add(tuple.libraryManager);
            })
            .Tap(tuple =>
            {
                // Inserting at index 0 puts the new device at the top of the root list whatever is
                // already there, and this handler does not sort afterwards.
                ViewModel.Items.Insert(0, tuple.deviceViewModel);
            })
            .Tap(_ =>
            {
                // Set only after every tree change above has been made.
                _isModified = true;
            });
    }

    private void Handle(UpdateDeviceConnectionStatus c)
    {
        // The predicate accepts every node, so only the first DeviceViewModel the search reaches
        // is updated.
        // Having no device at all counts as an invalid state and throws InvalidOperationException.
        FindViewModelFromRoot<DeviceViewModel>(_ => true)
            .Match(device => device.ConnectionStatus = c.ConnectionStatus,
            () => throw new InvalidOperationException());
    }

    private void Handle(AddPouComponentToTree c)
    {
        // An AddingViewModel with the same ProjectComponentUId is a placeholder node for this
        // component. When one exists, it is replaced by the real component node rather than a
        // second node being added.
        FindViewModelFromRoot<AddingViewModel>(viewModel => viewModel.ProjectComponentUId == c.ComponentUId)
            .Match(adding =>
            {
                // The placeholder's container is searched from the root view model, and a
                // placeholder without a container throws. ReplaceComponent receives both the
                // container and the placeholder, and SortViewModels then runs on that container.
                FindParentComponentContainer(adding, ViewModel)
                    .ThrowIfNone<InvalidOperationException>()
                    .Tap(parent =>
                    {
                        ReplaceComponent(parent, adding,
                            CreatePouComponentViewModel(
                                c.ComponentUId,
                                c.Name,
                                c.DisplayName,
                                c.PluginUrn,
                                c.Type,
                                c.InstanceName));
                    })
                    .Tap(SortViewModels)
                    .Tap(_ => { _isModified = true; });
            },
            () =>
            {
                // Without a placeholder, the component goes into the first PouViewModel found,
                // whichever unit that is. A tree with no program unit throws.
                FindViewModelFromRoot<PouViewModel>(_ => true).ThrowIfNone<InvalidOperationException>().
                    Tap(pouViewModel =>
                    {
                        pouViewModel.Items.Add(CreatePouComponentViewModel(
                            c.ComponentUId,
                            c.Name,
                            c.DisplayName,
                            c.PluginUrn,
                            c.Type,
                            c.InstanceName));
                    })
                    .Tap(SortViewModels)
                    .Tap(_ => { _isModified = true; });
            });
    }

    private void Handle(AddTaskManagerToTree c)
    {
        // The device is matched here by ProjectComponentUId.
        var device = FindViewModelFromRoot<DeviceViewModel>(device => device.ProjectComponentUId == c.DeviceUId)
            .ThrowIfNone<InvalidOperationException>();

        // All connectable-component entries share one AsyncRelayCommand. The chosen component
        // arrives as CommandParameter and is passed, with the task manager's ComponentUId, to
        // OnAddToContainer. Its CanExecute turns these entries off while
        // ViewModel.IsOnlineModeEnabled is true.
        device.Bind(deviceView =>
            from taskManager in 
                Some(new TaskManagerViewModel(
                    c.ComponentUId,
                    c.InstanceName,
                    c.PluginUrn))
            let handler = new AsyncRelayCommand<ConnectableComponent>(
                component => OnAddToContainer(component, c.ComponentUId),
                _ => !ViewModel.IsOnlineModeEnabled)
            let menuItems = c.ConnectableComponents.Select(component =>
                {
                    // Entries follow the order of ConnectableComponents, and the Edit entry is
                    // appended last. For example, two connectable components give three menu
                    // items, with Edit third.
                    return new MenuItemViewModel()
                    {
                        Header = component.DisplayName,
                        Command = handler,
                        CommandParameter = component,
                    };
                })
                .Append(new MenuItemViewModel()
                {
                    Header = Resources.EditProjectComponentMenuItem,
                    Command = EditProjectComponentCommand,
                    CommandParameter = taskManager,
                    InputGesture = new(Key.Enter),
                })
                .ToImmutableArray()
            select (deviceView, taskManager, menuItems))
        .Tap(tuple =>
        {
            // Menu items are attached before the node joins the device, so the node already has
            // its menu when it appears in the tree.
            tuple.taskManager.MenuItems = tuple.menuItems;
        })
        .Tap(tuple =>
        {
            // The task manager is added to the found device, and that device's children are then
            // sorted.
            tuple.deviceView.Items.Add(tuple.taskManager);
        })
        .Tap(tuple => SortViewModels(tuple.deviceView))
        .Tap(_ =>
        {
            // Only reached when the device lookup succeeded, since that lookup throws otherwise.
            _isModified = true;
        });
    }
}
