/*
 * Applies project-tree messages to the presenter's view-model tree. Each handler finds its target
 * with FindViewModelFromRoot, or with FindViewModel inside a task's items, and then edits a
 * property, removes a child, inserts a node or forwards a request to the document dock agent or
 * the message bus. A missing target raises InvalidOperationException instead of being skipped, so
 * these messages must arrive only after the matching node exists. Adding a device or POU component
 * sets the shared _isModified flag, and ResetTree clears the tree together with that flag.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using AgentModel.Contract;
using Application.Contracts.ProjectTree;
using Application.Messages.ProjectTree;
using Dock.Model.Mvvm.Controls;
using MessageBus;
using BrariTix.Infrastructure.Adapters.Messages.ProjectTree;
using FunctionalProgramming;
using BrariTix.Infrastructure.Adapters.ViewModels;
using BrariTix.Infrastructure.Adapters.ViewModels.ProjectTree;
using PropertyModels.Extensions;

namespace BrariTix.Infrastructure.Adapters.Presenters
{
    using static FunctionalProgramming.Prelude;

    public sealed partial class ProjectTreePresenter : Tool, INameValidator, IAgent
    {
        /// <summary>
        /// Finds the task by component id, then the program link matching both the old order and
        /// the program name; OrElse throws if no link matches. After Order is set, Items is
        /// replaced by a new collection sorted by Order. For example, with links at orders 1, 2 and
        /// 3, moving the third to 0 lists it first, followed by 1 and 2.
        /// </summary>
        private void Handle(UpdateProgramLinkOrder c) =>
            FindViewModelFromRoot<TaskViewModel>(taskViewModel => taskViewModel.ProjectComponentUId == c.TaskComponentUId)
                .Match(
                    task =>
                        task.Items.OfType<ProgramLinkViewModel>()
                            .FirstOrDefault(l => IsMatchingProgramLink(l, c.OldOrder, c.ProgramName)).AsOption()
                            .OrElse(() => throw new InvalidOperationException())
                        .Tap(viewModel => viewModel.Order = c.NewOrder)
                        .Tap(_ => task.Items = new ObservableCollection<ViewModelBase>(task.Items.OfType<ProgramLinkViewModel>().OrderBy(l => l.Order))),
                    () => throw new InvalidOperationException());
        
        private void Handle(RemoveTaskFromTree command)
        {
            // The predicate only restates the requested type, so the first TaskManagerViewModel
            // found is used; the task with the matching component id is removed from its items.
            FindViewModelFromRoot<TaskManagerViewModel>(viewModel => viewModel is TaskManagerViewModel)
                .Match(
                    taskManagerViewModel => taskManagerViewModel.Items.Remove(item =>
                        item is TaskViewModel task && task.ProjectComponentUId == command.ComponentUId),
                    () => throw new InvalidOperationException());
        }
        
        private void Handle(RemoveCommunicationFromTree command) =>
            RemoveCommunicationComponentBy(command.ComponentUId);
        
        private void Handle(RemoveCommunicationInterfaceFromTree command) =>
            RemoveCommunicationComponentBy(command.ComponentUId);

        /// <summary>
        /// Shared by communication and communication-interface removal. The container is found by
        /// looking for any IComponentContainer whose direct items include the id, so the node is
        /// removed from its own parent rather than from a fixed root.
        /// </summary>
        private void RemoveCommunicationComponentBy(Guid componentUId)
        {
            FindViewModelFromRoot<IComponentContainer>(communication => communication.Items
                    .OfType<NewProjectTreeItemViewModel>().Any(component => component.ProjectComponentUId == componentUId))
                .Match(
                    container => container.Items.Remove(item => (item as NewProjectTreeItemViewModel) is { } viewModel &&
                                                                viewModel.ProjectComponentUId == componentUId),
                    () => throw new InvalidOperationException());
        }
        
        /// <summary>
        /// Same search-then-remove pattern as RemoveCommunicationComponentBy, limited to
        /// PouViewModel parents that directly hold the component id.
        /// </summary>
        private void Handle(RemovePouComponentFromTree command) =>
            FindViewModelFromRoot<PouViewModel>(pouViewModel => pouViewModel.Items
                    .OfType<NewProjectTreeItemViewModel>().Any(pouComponent => pouComponent.ProjectComponentUId == command.ComponentUId))
                .Match(
                    pouViewModel => pouViewModel.Items.Remove(item =>
                        (item as NewProjectTreeItemViewModel) is { } viewModel &&
                        viewModel.ProjectComponentUId == command.ComponentUId),
                    () => throw new InvalidOperationException());
        
        /// <summary>
        /// A null Error yields a null message through ?., which clears any earlier error on the
        /// item.
        /// </summary>
        private void Handle(UpdateProjectTreeItemError command) =>
            FindViewModelFromRoot<NewProjectTreeItemViewModel>(t => t.ProjectComponentUId == command.ComponentUId)
                .Match(
                    item => item.ErrorMessage = command.Error?.ErrorMessage, 
                    () => throw new InvalidOperationException());
        
        /// <summary>
        /// Both the icon message and the icon title come from the same Error, so a null Error
        /// clears both; the first IfNone throws when no node has the id.
        /// </summary>
        private void Handle(UpdateProjectTreeItemIconError command) =>
            FindViewModelFromRoot<NewProjectTreeItemViewModel>(t => t.ProjectComponentUId == command.ComponentUId)
                .IfNone(() => throw new InvalidOperationException())
                .Map(viewModel => viewModel as IItemWithIconError)
                .IfNone(() => throw new InvalidOperationException())
                .Tap(withError => withError.IconErrorMessage = command.Error?.ErrorMessage)
                .Tap(withError => withError.IconErrorTitle = command.Error?.ErrorTitle);
        
        /// <summary>
        /// The link is matched by order and program name within the found task. Error is
        /// dereferenced without a null check here, so this command must carry an error.
        /// </summary>
        private void Handle(UpdateProgramLinkError command) =>
            FindViewModelFromRoot<TaskViewModel>(t => t.ProjectComponentUId == command.TaskComponentUId)
                .Match(task => FindViewModel<ProgramLinkViewModel>(task.Items,
                        link => IsMatchingProgramLink(link, command.ProgramOrder, command.ProgramName))
                    .Match(programLink =>
                        {
                            // Also called on the valid path, so the task reference is added
                            // whatever the link's error state.
                            TryAddTaskReferenceToProgram(command.ProgramName, command.TaskComponentUId);
                            programLink.Image = Translator.To(command.Image);
                            programLink.ErrorMessage = command.Error.ErrorMessage;
                            programLink.ErrorTitle = command.Error.ErrorTitle;
                            // HasError is set after the message and title it goes with.
                            programLink.HasError = true;
                        }, () => throw new InvalidOperationException()),
                    () => throw new InvalidOperationException());

        private void Handle(MarkProgramLinkAsValid command) =>
            FindViewModelFromRoot<TaskViewModel>(task => task.ProjectComponentUId == command.TaskComponentUId)
                .Match(task =>
                    {
                        // Runs before the link lookup, so the reference is added even when no link
                        // then matches and the handler throws.
                        TryAddTaskReferenceToProgram(command.ProgramName, command.TaskComponentUId);
                        FindViewModel<ProgramLinkViewModel>(task.Items,
                                link => IsMatchingProgramLink(link, command.Order, command.ProgramName))
                            .Match(programLink =>
                                {
                                    programLink.Image = Translator.To(command.Image);
                                    // Clearing message, title and HasError together undoes
                                    // everything UpdateProgramLinkError sets apart from the image.
                                    programLink.ErrorMessage = null;
                                    programLink.ErrorTitle = null;
                                    programLink.HasError = false;
                                }, () => throw new InvalidOperationException());
                    },
                    () => throw new InvalidOperationException());
        
        /// <summary>
        /// Some() only starts a chain that runs the steps in order: clear the items, reset the
        /// modified flag, then call OnReset, so the callback sees an empty, unmodified tree.
        /// </summary>
        private void Handle(ResetTree c) =>
            Some()
                .Tap(_ => ViewModel.Items.Clear())
                .Tap(_ => _isModified = false)
                .Tap(_ => c.OnReset());

        /// <summary>
        /// Uses the first DeviceViewModel found; the returned Task is the dock agent's Send, so
        /// awaiting this handler waits for that dispatch.
        /// </summary>
        private Task Handle(OpenDeviceConnectionSettings c) =>
            FindViewModelFromRoot<DeviceViewModel>(_ => true)
                .Match(
                    device => _documentDockAgent.Send(
                        new CustomDocumentDock.ActivateOrOpenTab(device.ConnectionSettingsUId,
                            device.ConnectionSettingsPluginUrn, null)),
                    () => throw new InvalidOperationException());
        
        /// <summary>
        /// Like the settings handler, but sends the device's connection-settings id and plugin URN
        /// over the message bus as a connect command.
        /// </summary>
        private Task Handle(ConnectToDevice c) =>
            FindViewModelFromRoot<DeviceViewModel>(_ => true)
                .Match(
                    device => _messageBus.Send(new PluginsBridge.Messages.Commands.ConnectToDeviceCommand(
                        device.ConnectionSettingsUId, device.ConnectionSettingsPluginUrn)),
                    () => throw new InvalidOperationException());
        
        private void Handle(AddDeviceToTree c)
        {
            // Inserted at index 0 so the device comes first among the root items.
            ViewModel.Items.Insert(0, new DeviceViewModel(c.ComponentUId, c.InstanceName, c.ModificationName,
                c.PluginUrn, c.ConnectionSettingsPluginUrn, c.ConnectionSettingsUId));
            _isModified = true;
        }
        
        /// <summary>
        /// Only the connection status changes; a missing device throws.
        /// </summary>
        private void Handle(UpdateDeviceViewModel c) =>
            FindViewModelFromRoot<DeviceViewModel>(_ => true)
                .Match(device => device.ConnectionStatus = c.ConnectionStatus, () => throw new InvalidOperationException());

        /// <summary>
        /// Requires a device node in the tree; a missing device throws.
        /// </summary>
        private void Handle(AddPouToTree c) =>
            FindViewModelFromRoot<DeviceViewModel>(_ => true)
                .Match(
                    device => device.AddPouCommand, 
                    () => throw new InvalidOperationException());

        private void Handle(AddPouComponentToTree c)
        {
            // First looks for an AddingViewModel with the same component id. If one exists it is
            // replaced in place; otherwise the component is appended to the POU node.
            FindViewModelFromRoot<AddingViewModel>(viewModel => viewModel.ProjectComponentUId == c.ComponentUId)
                .Match(
                    adding =>
                    {
                        // The parent search starts from the root ViewModel, and a missing parent
                        // throws. After the replacement the parent's items are sorted and the tree
                        // is marked modified.
                        FindParentComponentContainer(adding, ViewModel)
                            .OrElse(() => throw new InvalidOperationException())
                            .Tap(parent => ReplaceComponent(parent, adding, CreatePouComponentViewModel(c.ComponentUId,
                                c.InstanceName, c.DisplayName, c.PluginUrn, c.Type)))
                            .Tap(SortViewModels)
                            .Tap(_ => _isModified = true);
                    },
                    () =>
                    {
                        // Fallback when no placeholder exists: the new component goes into the
                        // first PouViewModel, which is then sorted, and the tree is marked
                        // modified.
                        FindViewModelFromRoot<PouViewModel>(_ => true)
                            .OrElse(() => throw new InvalidOperationException())
                            .Tap(pouViewModel => pouViewModel.Items.Add(CreatePouComponentViewModel(c.ComponentUId,
                                c.InstanceName, c.DisplayName, c.PluginUrn, c.Type)))
                            .Tap(SortViewModels)
                            .Tap(_ => _isModified = true);
                    });
        }

        /// <summary>
        /// The task manager view model is built here and passed to the device's
        /// AddTaskManagerCommand; a missing device throws.
        /// </summary>
        private void Handle(AddTaskManagerToTree c) =>
            FindViewModelFromRoot<DeviceViewModel>(_ => true)
                .Match(device => device.AddTaskManagerCommand(
                        CreateTaskManagerViewModel(c.ComponentUId, c.InstanceName)), 
                    () => throw new InvalidOperationException());
    }
}
