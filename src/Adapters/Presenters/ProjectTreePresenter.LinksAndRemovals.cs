/*
 * Applies project-tree commands by finding view models from the tree root and changing them in
 * place. It adds, removes and reorders program links under tasks, and removes tasks, communication
 * components and code components. It also sets node errors and icons, and the error state of
 * program links. Most handlers share one pattern: a root search returns an option, a missing
 * target throws InvalidOperationException, and the change is applied through Tap, Match or Where.
 * Program links are identified by name plus execution order via IsMatchingProgramLink, and the
 * device handlers forward the first device node's connection settings identifiers as messages.
 */
using Avalonia.Collections;
using Dock.Model.Mvvm.Controls;
using Application.Messages.ProjectTree;
using AgentModel.Contract;
using Dock.Avalonia.Controls;
using PropertyModels.Extensions;
using MessageBus;
using Application.Messages;
using FunctionalProgramming;
using FluentValidation;
using System.Linq;
using BrariTix.Infrastructure.Adapters.ViewModels;
using System;
using DeviceCommunication.Messages;
using PluginsBridge.Messages.Commands;
using System.Collections.Generic;
using BrariTix.Infrastructure.Adapters.Messages.ProjectTree;
using BrariTix.Infrastructure.Adapters.ViewModels.ProjectTree;
using BrariTix.Infrastructure.Properties;
using ProjectTree.Messages.Events;
using System.Collections.ObjectModel;
using System.Collections.Immutable;
using System.Threading.Tasks;
using System.Runtime.InteropServices;
using System.Text;
using Application;
using Avalonia;
using Avalonia.Media.Imaging;
using DeviceCommunication.Messages.Commands;
using MessageBus.Validators;
using PluginsBridge.Messages;
using static FunctionalProgramming.Prelude;

namespace BrariTix.Infrastructure.Adapters.Presenters;

public sealed partial class ProjectTreePresenter : Tool, INameValidator, IAgent
{
    /// <summary>
    /// Throws if no task has the given component id. Otherwise it flags every program whose
    /// instance name equals the link name as linked to a task, appends a new link with the
    /// program-link image, and rebuilds Items from the ProgramLinkViewModel entries only, sorted by
    /// Order. Example: links at orders 1 and 3 plus a new link at order 2 give the sequence 1, 2,
    /// 3.
    /// </summary>
    private void Handle(LinkProgramToTask c) =>
        FindViewModelFromRoot<TaskViewModel>(taskViewModel => taskViewModel.ProjectComponentUId == c.TaskComponentUId)
            .ThrowIfNone<InvalidOperationException>()
            .Tap(_ => Some(FindViewModelsFromRoot<ProgramViewModel>(p => p.InstanceName == c.LinkName))
                .Where(programs => programs.Any())
                .Tap(programs => programs.ForEach(program => program.IsLinkedToTask = true)))
            .Tap(task => task.Items.Add(new ProgramLinkViewModel(c.LinkName, c.ProgramExecutionOrder, Translator.To(ImmutableCollectionsMarshal.AsImmutableArray(Encoding.UTF8.GetBytes(Resources.ProgramLinkImage).ToArray())), false)))
            .Tap(task => Some(task.Items.OfType<ProgramLinkViewModel>().OrderBy(l => l.Order))
                .Tap(orderedLinks => task.Items = new ObservableCollection<ViewModelBase>(orderedLinks)));

    /// <summary>
    /// A link is removed only if both its name and its execution order match. When Remove finds
    /// nothing, the throwing branch runs, so unlinking an absent link fails rather than passing
    /// silently.
    /// </summary>
    private void Handle(UnlinkProgramFromTask c) =>
        FindViewModelFromRoot<TaskViewModel>(taskViewModel => taskViewModel.ProjectComponentUId == c.TaskComponentUId)
            .ThrowIfNone<InvalidOperationException>()
            .If(
                task => !task.Items.Remove(item => item is ProgramLinkViewModel link && IsMatchingProgramLink(c.ProgramExecutionOrder, c.LinkName)(link)),
                _ => throw new InvalidOperationException()
            );

    /// <summary>
    /// The link is looked up by its old order and name, and a miss throws. After Order is set,
    /// Items is rebuilt sorted by Order. Example: links at 1, 2 and 3, with 3 moved to 0, come out
    /// as 0, 1, 2, with the moved link first. OrderBy is stable, so links with equal orders keep
    /// their previous relative position.
    /// </summary>
    private void Handle(UpdateProgramLinkOrder c) =>
        FindViewModelFromRoot<TaskViewModel>(taskViewModel => taskViewModel.ProjectComponentUId == c.TaskComponentUId)
            .ThrowIfNone<InvalidOperationException>()
            .Tap(task => task.Items.OfType<ProgramLinkViewModel>().FirstOrDefault(IsMatchingProgramLink(c.OldOrder, c.LinkName)).AsOption()
                .ThrowIfNone<InvalidOperationException>()
                .Tap(viewModel => viewModel.Order = c.NewOrder)
                .Tap(_ => task.Items = new ObservableCollection<ViewModelBase>(task.Items.OfType<ProgramLinkViewModel>().OrderBy(l => l.Order))));

    /// <summary>
    /// The first search finds the task manager that directly holds the task. Where then keeps the
    /// option only if Remove actually deleted something, so both a missing manager and a failed
    /// removal throw InvalidOperationException.
    /// </summary>
    private void Handle(RemoveTaskFromTree command) =>
        FindViewModelFromRoot<TaskManagerViewModel>(taskManager => taskManager.Items.OfType<TaskViewModel>().Any(task => task.ProjectComponentUId == command.ComponentUId))
            .ThrowIfNone<InvalidOperationException>()
            .Where(taskManager => taskManager.Items.Remove(item => item is TaskViewModel task && task.ProjectComponentUId == command.ComponentUId))
            .ThrowIfNone<InvalidOperationException>();

    /// <summary>
    /// Removing a communication and removing a communication interface follow the same path and
    /// differ only in the message type.
    /// </summary>
    private void Handle(RemoveCommunicationFromTree command) =>
        RemoveCommunicationComponentBy(command.ComponentUId);

    private void Handle(RemoveCommunicationInterfaceFromTree command) =>
        RemoveCommunicationComponentBy(command.ComponentUId);

    /// <summary>
    /// Finds the first container whose direct children include a component with this id. It then
    /// removes every direct child carrying that id, and throws when no container matches.
    /// </summary>
    private void RemoveCommunicationComponentBy(System.Guid componentUId) =>
        FindViewModelFromRoot<IComponentContainer>(communication => communication.Items.OfType<NewProjectTreeItemViewModel>().Any(component => component.ProjectComponentUId == componentUId))
            .Match(container => container.Items.Remove(item => item is NewProjectTreeItemViewModel { ProjectComponentUId: var projectComponentUId } && projectComponentUId == componentUId),
                () => throw new InvalidOperationException());

    /// <summary>
    /// Same approach as communication removal, but limited to PouViewModel containers. The
    /// component must be a direct child of the code container or the call throws.
    /// </summary>
    private void Handle(RemovePouComponentFromTree command) =>
        FindViewModelFromRoot<PouViewModel>(
                pouViewModel => pouViewModel.Items.OfType<NewProjectTreeItemViewModel>().Any(pouComponent => pouComponent.ProjectComponentUId == command.ComponentUId))
            .Match(pouViewModel => pouViewModel.Items.Remove(item => item is NewProjectTreeItemViewModel { ProjectComponentUId: var projectComponentUId } && projectComponentUId == command.ComponentUId),
                () => throw new InvalidOperationException());

    /// <summary>
    /// A null error resets the node to the default message instead of leaving the old error in
    /// place.
    /// </summary>
    private void Handle(UpdateProjectTreeItemError command) =>
        FindViewModelFromRoot<NewProjectTreeItemViewModel>(t => t.ProjectComponentUId == command.ComponentUId)
            .Match(item => item.NodeMessage = command.Error ?? ProjectTreeNodeMessage.AsDefault(),
                () => throw new InvalidOperationException());

    /// <summary>
    /// Throws when no node has the id; otherwise the icon message is replaced as given.
    /// </summary>
    private void Handle(UpdateProjectTreeItemIcon command) =>
        FindViewModelFromRoot<NewProjectTreeItemViewModel>(t => t.ProjectComponentUId == command.ComponentUId)
            .ThrowIfNone<InvalidOperationException>()
            .Tap(viewModel => viewModel.IconMessage = command.Message);

    /// <summary>
    /// Every link under the task that matches both name and order is marked faulty. If none
    /// matches, nothing changes and nothing throws; only a missing task throws.
    /// </summary>
    private void Handle(UpdateProgramLinkError command) =>
        FindViewModelFromRoot<TaskViewModel>(t => t.ProjectComponentUId == command.TaskComponentUId)
            .ThrowIfNone<InvalidOperationException>()
            .Map(task => FindViewModels<ProgramLinkViewModel>(task.Items, IsMatchingProgramLink(command.ProgramOrder, command.LinkName)))
            .Tap(programLinks => programLinks.ForEach(programLink =>
            {
                // Converts the incoming image with Translator before assigning it to the link.
                programLink.Image = Translator.To(command.Image);
                programLink.ErrorMessage = command.Message.Message;
                programLink.ErrorTitle = command.Message.Title;
                // HasError is set last, after the message, title and image are already in place.
                programLink.HasError = true;
            }));

    /// <summary>
    /// The exact counterpart of the error update: it matches links the same way and clears the
    /// title and message back to null.
    /// </summary>
    private void Handle(MarkProgramLinkAsValid command) =>
        FindViewModelFromRoot<TaskViewModel>(t => t.ProjectComponentUId == command.TaskComponentUId)
            .ThrowIfNone<InvalidOperationException>()
            .Map(task => FindViewModels<ProgramLinkViewModel>(task.Items, IsMatchingProgramLink(command.Order, command.LinkName)))
            .Tap(programLinks => programLinks.ForEach(programLink =>
            {
                programLink.Image = Translator.To(command.Image);
                programLink.ErrorMessage = null;
                programLink.ErrorTitle = null;
                // Clearing HasError pairs with the null message and title above, so the link
                // carries no leftover error text.
                programLink.HasError = false;
            }));

    /// <summary>
    /// The steps run in a fixed order: clear the tree, clear the modified flag, then invoke the
    /// callback, so the callback always sees an empty, unmodified tree.
    /// </summary>
    private void Handle(ResetTree c)
    {
        Some()
            .Tap(_ => ViewModel.Items.Clear())
            .Tap(_ => _isModified = false)
            .Tap(_ => c.OnReset());
    }

    /// <summary>
    /// Uses the first device node in the tree. Its connection settings id and editor plugin name
    /// are sent to the document dock agent. Of the two callbacks, the first returns a completed
    /// task and the second throws. If there is no device node, the call throws.
    /// </summary>
    private Task Handle(OpenDeviceConnectionSettings c) =>
        FindViewModelFromRoot<DeviceViewModel>(_ => true)
            .Match(device =>
                    _documentDockAgent.Send(new ActivateOrOpenTab(
                        device.ConnectionSettingsUId,
                        device.ConnectionSettingsPluginUrn,
                        _ => Task.CompletedTask, 
                        () => throw new InvalidOperationException()
                    )),
                () => throw new InvalidOperationException()
            );

    /// <summary>
    /// Uses the same first-device lookup as opening the settings, but sends ConnectToDeviceCommand
    /// on the message bus instead of through the dock agent.
    /// </summary>
    private Task Handle(ConnectToDevice c) =>
        FindViewModelFromRoot<DeviceViewModel>(_ => true)
            .Match(device =>
                    _messageBus.Send(new ConnectToDeviceCommand(device.ConnectionSettingsUId, device.ConnectionSettingsPluginUrn)),
                () => throw new InvalidOperationException()
            );
}
