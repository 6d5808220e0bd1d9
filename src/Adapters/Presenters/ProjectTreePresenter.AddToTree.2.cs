/*
 * Handles project-tree commands by finding view models under the root and changing their child
 * collections: it adds POU nodes under a device, removes a task, and adds or removes program links
 * on a task. Every handler returns Unit and does nothing when its target view model is not found.
 * Most handlers set _isModified after a change, and the handlers that add POU nodes re-sort the
 * device's children. When task-to-program links change, the linked task ids held on program view
 * models are updated to match.
 */
using Application.Common.Messages.ProjectBuilding.IdentifiableEntities.ProjectComponents;
using CommunityToolkit.Mvvm.Input;
using Dock.Avalonia.Controls;
using Dock.Model.Mvvm.Controls;
using FunctionalProgramming;
using BrariTix.Themes.Fluent.Alta.Controls;
using BrariTix.Themes.Fluent.Alta.Extensions;
using BrariTix.Themes.Fluent.Alta.Helpers;
using BrariTix.Themes.Fluent.Assets;
using BrariTix.Themes.Fluent.Helpers;
using BrariTix.Infrastructure.Adapters.Messages.DeviceUpdate.Spilling;
using BrariTix.Infrastructure.Adapters.Messages.ProjectTree;
using BrariTix.Infrastructure.Adapters.Mvvm.Events;
using BrariTix.Infrastructure.Adapters.Mvvm.Services;
using BrariTix.Infrastructure.Adapters.Presenters.Base;
using BrariTix.Infrastructure.Adapters.Presenters.ProductionLine;
using BrariTix.Infrastructure.Adapters.ViewModels;
using BrariTix.Infrastructure.Adapters.ViewModels.ProjectTree;
using BrariTix.Infrastructure.Adapters.Visitors;
using BrariTix.Infrastructure.Properties;
using PropertyModels.Extensions;
using System.Collections.ObjectModel;
using System.Text;
using BrariTix.Infrastructure.Adapters.Messages.Project;
using Application.Common.ProjectTreeTools.Services.CompilationService;
using Application.Common.Messages.Project;
using AgentModel.Contract;
using Serilog;
using ProjectTree.Messages;
using Application.Common.Messages.DeviceCommunication.ViewModels;
using BrariTix.Messages.Project;
using BrariTix.Infrastructure.Adapters.Messages.ProjectTree.States;
using Application.Common.Messages.DeviceCommunication.Data.ResourceReferences;
using BrariTix.Infrastructure.Adapters.Messages.ProjectTree.Transfer;
using Application.Common.Messages.DeviceCommunication.Diagnostic.Data;
using Application.Common.Presentation.TreeModel.Interfaces;
using Application.Common.Messages.PluginsBridge.TreeVisitor;
using System.Collections.Immutable;
using AgentModel.DeviceModel;
using Dock.Model;
using static FunctionalProgramming.Prelude;

namespace BrariTix.Infrastructure.Adapters.Presenters
{
    public sealed partial class ProjectTreePresenter : Tool, INameValidator, IAgent
    {
        /// <summary>
        /// Scans only the direct children of root, so a device nested deeper is not found, and
        /// every matching device gets its own POU node. The context menu has one "Add" item per
        /// entry in the device's own ConnectableComponents. Each item shares one handler that
        /// passes the chosen component to OnAddToPou with the new node's uid, and each item is
        /// disabled while online mode is on.
        /// </summary>
        private Unit AddTaskManagerToTree(AddTaskManagerToTree c)
            => root._children
                .OfType<DeviceViewModel>()
                .Where(device => device.ProjectComponentUId == c.DeviceUId)
                .ForEach(device => Some(new Func<ConnectableComponent,Task>(component => OnAddToPou(Some(component), c.ComponentUId)))
                    .Tap(handler => device.Items.Add(new PouViewModel(
                        uId: c.ComponentUId,
                        text: c.Text,
                        menuItems: [.. device.ConnectableComponents.Select(component => new MenuItemViewModel()
                        {
                            Header = string.Format(Resources.ProjectTreeContextMenu_Add, component.DisplayName),

                            Command = new AsyncRelayCommand<ConnectableComponent>(
                                handler, _ => !ViewModel.IsOnlineModeEnabled),

                            CommandParameter = component
                        })],
                        maxCount: c.MaxCount)))
                    .Tap(_ => SortViewModels(device))
                    .Tap(_ => _isModified = true)
                    .Ignore());

        /// <summary>
        /// Unlike the task-manager variant, this takes the first matching device found anywhere
        /// from root and builds the menu from the command's ConnectableComponents, not the
        /// device's. If no device matches, nothing is added, nothing is sorted and _isModified
        /// stays unchanged.
        /// </summary>
        private Unit AddPouToTree(AddPouToTree c)
            => FindViewModelFromRoot<DeviceViewModel>(device => device.ProjectComponentUId == c.DeviceUId)
                .Bind(device => Some(new Func<ConnectableComponent, Task>(component => OnAddToPou(component, c.ComponentUId)))
                    .Tap(handler => device.Items.Add(new PouViewModel(
                        c.ComponentUId,
                        c.InstanceName,
                        [.. c.ConnectableComponents.Select(component => new MenuItemViewModel()
                        {
                            Header = string.Format(Resources.ProjectTreeContextMenu_Add, component.DisplayName),

                            Command = new AsyncRelayCommand<ConnectableComponent>(
                                handler, _ => !ViewModel.IsOnlineModeEnabled),

                            CommandParameter = component
                        })],
                        c.MaxCount)))
                    .Tap(_ => SortViewModels(device))
                    .Tap(_ => _isModified = true))
                .Ignore();

        /// <summary>
        /// The task manager is found by checking which one holds a TaskViewModel with the command's
        /// uid. The task uid is removed from every ProgramViewModel that lists it before the task
        /// node itself is removed. If no task manager holds the task, neither step runs.
        /// </summary>
        private Unit RemoveTaskFromTree(RemoveTaskFromTree command)
            => FindViewModelFromRoot<TaskManagerViewModel>(taskManager => taskManager.Items
                    .OfType<TaskViewModel>()
                    .Any(task => task.ProjectComponentUId == command.ComponentUId))
                .Bind(taskManager => Some(FindViewModelsFromRoot<ProgramViewModel>(program
                        => program.LinkedTaskComponentUIds.Contains(command.ComponentUId)))
                    .Tap(models => models.ForEach(model => model.LinkedTaskComponentUIds.Remove(command.ComponentUId)))
                    .Tap(_ => taskManager.Items.Remove(item
                        => item is TaskViewModel task && task.ProjectComponentUId == command.ComponentUId)))
                .Ignore();

        /// <summary>
        /// Adds a link to a program named only by the command, with the flag passed as false, and
        /// builds its image from the bytes of the ProgramLinkImage resource. The link list is then
        /// rebuilt as a new collection sorted by Order, so links with orders 3, 1 and a new 2
        /// become 1, 2, 3. Because OfType keeps only ProgramLinkViewModel items, any other item
        /// type is dropped from Items. _isModified is set only when the task and its Items exist.
        /// </summary>
        private Unit AddLinkOfNonExistentProgramToTask(
            AddLinkOfNonExistentProgramToTask c)
            => GetTaskViewModel(c.TaskComponentUId)
            .Bind(task => task.Items.AsOption()
                .Tap(links => links.Add(new ProgramLinkViewModel(
                    c.ProgramName, 
                    c.Order, 
                    Translator.To([.. Encoding.UTF8.GetBytes(
                        Resources.ProgramLinkImage)]), 
                    false)))
                .Tap(links => links
                    .OfType<ProgramLinkViewModel>()
                    .OrderBy(l => l.Order)
                    .AsOption()
                    .Tap(orderedLinks => task.Items = new ObservableCollection<ViewModelBase>(orderedLinks))))
            .Tap(_ => _isModified = true)
            .Ignore();

        /// <summary>
        /// The matching link must be unique, because SingleOrDefault throws if two links match the
        /// order and name. links is a deferred OfType query over task.Items, so the later name
        /// check sees the items after the removal. The task uid is removed from the program only
        /// when no link with that program name is left, so a program linked twice at different
        /// orders stays linked after one link goes. _isModified is set only when this chain reaches
        /// the program.
        /// </summary>
        private Unit UnlinkProgramFromTask(UnlinkProgramFromTask c)
            => FindViewModelFromRoot<TaskViewModel>(taskViewModel => taskViewModel.ProjectComponentUId == c.TaskComponentUId)
            .Bind(task => Some(task.Items.OfType<ProgramLinkViewModel>())
                .Bind(links => links
                    .SingleOrDefault(l => IsMatchingProgramLink(l, c.ProgramExecutionOrder, c.ProgramName))
                    .AsOption()
                    .OrElse(() => default)
                    .Tap(model => task.Items.Remove(model))
                    .Bind(_ => FindViewModelFromRoot<ProgramViewModel>(p => EqualsProgramNames(p.Name, c.ProgramName)))
                    .Tap(program => Some(links)
                        .Where(_ => !links.Contains(l => EqualsProgramNames(l.ProgramName, c.ProgramName)))
                        .Tap(_ => program.LinkedTaskComponentUIds.Remove(c.TaskComponentUId))))
                .Tap(_ => _isModified = true))
            .Ignore();
    }
}
