/*
 * Turns project-tree actions into message-bus commands, tab requests and orchestrator runs. Edit
 * actions open documents or settings tabs, and connect and disconnect become bus commands. Remove,
 * rename, link and drag-and-drop actions build orchestrators from injected factories and start
 * them. Most handlers wrap the incoming view model in an option, turn a missing one into an
 * InvalidOperationException and hand it to _errorHandler.Send. Work that changes the project runs
 * inside _projectTreeCoordinator.Forward, which supplies the CompletionHeader that orchestrators
 * and tab events carry, along with the UIds of the components involved. Tree lookups start at
 * ViewModel.Items and walk nested view models through GetNestedViewModelsFrom.
 */
using AgentModel.Contract;
using AgentModel.Implementations;
using Avalonia.Collections;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using deviceCommunication = DeviceCommunication.Messages;
using deviceCommunicationCommands = DeviceCommunication.Messages.Commands;
using Dock.Model.Controls;
using Dock.Model.Mvvm.Controls;
using EditorModule.MessageSystem;
using MessageBus;
using BrariTix.Infrastructure.Adapters.ViewModels;
using BrariTix.Infrastructure.Adapters.ViewModels.ProjectTree;
using BrariTix.Infrastructure.Adapters.ViewModels.ProjectTree.ModbusMaster;
using pluginsBridge = PluginsBridge.Messages;
using pluginsBridgeCommands = PluginsBridge.Messages.Commands;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Application.Messages;
using PluginsBridge.Messages;
using Unit = FunctionalProgramming.Unit;
using static FunctionalProgramming.Prelude;
using static FunctionalProgramming.TaskExtensions;
using static FunctionalProgramming.TaskOptionExtensions;
using FunctionalProgramming;
using UniformResourceName;
using AgentModel.Messages;
using Application;
using System.Diagnostics.CodeAnalysis;
using Application.LinkProgramToTaskSaga;
using AgentModel.Implementations.Saga;

namespace BrariTix.Infrastructure.Adapters.Presenters
{
    public sealed partial class ProjectTreePresenter : Tool, INameValidator, IAgent
    {
        /// <summary>
        /// Arms are tried in order. An item with IsUnavailable true skips the first arm, and
        /// anything no arm matches completes without action. OpenDocument is sent only when the
        /// item's PluginUrn option holds a value.
        /// </summary>
        private Task OnEdit(ViewModelBase viewModel) =>
            viewModel switch
            {
                NewProjectTreeItemViewModel { IsUnavailable: false } vm =>
                    vm.PluginUrn.Tap(urn => _messageBus.Send(new OpenDocument(vm.Name, urn, vm.ProjectComponentUId))),

                LibraryManagerViewModel lm => OnEditLibraryManager(lm),

                _ => Task.CompletedTask
            };

        /// <summary>
        /// The tab is keyed by ConnectionSettingsUId, so a second request for the same device
        /// activates the existing tab. Its activation callback does nothing, unlike the library
        /// manager tab.
        /// </summary>
        private Task OnEditConnectionSettings(DeviceViewModel viewModel) =>
        viewModel.AsOption()
            .ToResult(() => new InvalidOperationException())
            .Tap(vm => _projectTreeCoordinator.Forward(
                    header => _documentDock.Send(new ActivateOrOpenTab(vm.ConnectionSettingsUId, vm.ConnectionSettingsPluginUrn, _ => Task.CompletedTask)).ContinueWith(_ => header.Complete()), [vm.ConnectionSettingsUId])
            )
            .MatchError(_errorHandler.Send, default);

        /// <summary>
        /// On activation the tab publishes DocumentTabActived with the coordinator's header, so
        /// listeners can tie the activation to this forwarded operation.
        /// </summary>
        private Task OnEditLibraryManager(LibraryManagerViewModel viewModel) =>
        viewModel.AsOption()
             .ToResult(() => new InvalidOperationException())
             .Tap(libraryManager => _projectTreeCoordinator.Forward(header =>
                    _documentDock.Send(new ActivateOrOpenTab(libraryManager.ProjectComponentUId, libraryManager.Urn, _ => _messageBus.Send(new ProjectTree.Messages.Events.DocumentTabActived(libraryManager.ProjectComponentUId, header, null))))))
             .MatchError(_errorHandler.Send, default);

        /// <summary>
        /// Only the settings UId and the editor plugin name go to the plugins bridge; the
        /// connection itself is made elsewhere.
        /// </summary>
        public Task OnConnect(DeviceViewModel viewModel) =>
            viewModel.AsOption()
                .ToResult(() => new InvalidOperationException())
                .Tap(device => _messageBus.Send(new pluginsBridgeCommands.ConnectToDeviceCommand(device.ConnectionSettingsUId, device.ConnectionSettingsPluginUrn)))
                .MatchError(_errorHandler.Send, default);

        /// <summary>
        /// Disconnecting is expressed as pausing device polling, and the command carries no device
        /// or settings identity.
        /// </summary>
        public Task OnDisconnect() =>
            _messageBus.Send(new deviceCommunicationCommands.PauseDevicePollingCommand());

        private Task OnAddToContainer(Option<ConnectableComponent> addingComponent, Guid parentComponentUId) =>
            addingComponent
                .ToResult(() => new InvalidOperationException())
                .Tap(newComponent => _projectTreeCoordinator.Forward(header =>
                    _addNewComponentOrchestratorFactory.Create(new(this, header, parentComponentUId, newComponent.DisplayName, newComponent.PluginUrn)).Start(),
                    [parentComponentUId]))
                .MatchError(_errorHandler.Send, default);

        /// <summary>
        /// The new link goes after the link that comes last in the task's search result: with links
        /// ordered 0, 1, 2 the new order is 3. With no links, LastOrDefault yields null, the option
        /// is empty and the order falls back to 0. The value is the last found link's Order plus
        /// one, not a scan for the highest Order.
        /// </summary>
        private Task OnAddNewProgramLinkToTask(TaskViewModel task) =>
            task.AsOption()
                .ToResult(() => new InvalidOperationException())
                .Tap(taskViewModel => _projectTreeCoordinator.Forward(
                    header =>
                        FindViewModels<ProgramLinkViewModel>(taskViewModel.Items, _ => true)
                            .LastOrDefault().AsOption()
                            .Map(lastProgramLink => lastProgramLink.Order + 1)
                            .OrElse(() => 0)
                            .Tap(lastProgramLinkOrder =>
                                _linkProgramToTaskOrchestratorFactory.CreateWithProgramSelection(
                                    new(header, this, taskViewModel.ProjectComponentUId, lastProgramLinkOrder),
                                    taskViewModel.Name).Start()))
                )
                .MatchError(_errorHandler.Send, default);

        /// <summary>
        /// The confirmation-and-remove flow is chosen by the runtime type of the tree item.
        /// Device-level parts are configured with the device UId, program links with their owning
        /// task's UId, and the configurator at project level.
        /// </summary>
        private Task OnRemoveComponent(ViewModelBase? viewModel)
        {
            // The UIds passed to Forward are those of the NewProjectTreeItemViewModel items
            // reached from the removed item, so the coordinator knows every component the removal
            // touches. A null item yields an empty list, and the switch then throws once the
            // callback runs.
            return _projectTreeCoordinator.Forward(header =>
            {
                // Switch arms are tested top to bottom, so an item matching several listed types
                // takes the first arm that fits. Unlisted types throw NotSupportedException.
                return viewModel switch
                {
                    TaskViewModel task => RemoveFromDevice(task, header, (uid, service) => _removeComponentOrchestratorFactory.ConfigureForTask(uid, service)),
                    PouComponentViewModel component => RemoveFromDevice(component, header, (uid, service) => _removeComponentOrchestratorFactory.ConfigureForPou(uid, service)),
                    SlaveDeviceViewModel slave => RemoveFromDevice(slave, header, (uid, service) => _removeComponentOrchestratorFactory.ConfigureForSlave(uid, service)),
                    ModbusComponentViewModel modbus => RemoveFromDevice(modbus, header, (uid, service) => _removeComponentOrchestratorFactory.ConfigureForModbus(uid, service)),
                    TcpServerViewModel server => RemoveFromDevice(server, header, (uid, service) => _removeComponentOrchestratorFactory.ConfigureForTcpServer(uid, service)),
                    UartViewModel uart => RemoveFromDevice(uart, header, (uid, service) => _removeComponentOrchestratorFactory.ConfigureForUart(uid, service)),
                    ProgramLinkViewModel programLink => RemoveProgramLink(programLink, header, (uid, service) => _removeComponentOrchestratorFactory.ConfigureForProgramLink(uid, service)),
                    ConfiguratorDeviceViewModel configurator => RemoveFromProject(configurator, configurator.ProjectComponentUId, header, service => _removeComponentOrchestratorFactory.ConfigureForConfigurator(service)),

                    null => throw new InvalidOperationException(),
                    _ => throw new NotSupportedException()
                };
            }, GetNestedViewModelsFrom<ViewModelBase>(viewModel is null ? [] : [viewModel])
                .OfType<NewProjectTreeItemViewModel>()
                .Select(item => item.ProjectComponentUId)
                .ToArray().ToImmutableArray());
        }

        /// <summary>
        /// Builds a confirmation service from the item's confirmation key and dialog message, then
        /// lets configureFor attach it to an orchestrator scoped to the project's device.
        /// </summary>
        private Task RemoveFromDevice(NewProjectTreeItemViewModel removing, CompletionHeader header, Func<Guid, IRemoveComponentService, IOrchestrator> configureFor)
        {
            var service = Some(_removeComponentOrchestratorFactory.Create(new(removing.ToConfirmationKey(), removing.ToDialogMessage(), header, removing.ProjectComponentUId), this));

            // Having no DeviceViewModel in the tree raises InvalidOperationException. The lookup
            // goes through SingleOrDefault, so it expects at most one device.
            // Start runs only when the orchestrator option holds a value, and Ignore turns the
            // result into the Task the caller awaits.
            return service.Bind(service =>
                FindViewModelFromRoot<DeviceViewModel>(_ => true)
                    .ThrowIfNone<InvalidOperationException>()
                    .Map(device => configureFor(device.ProjectComponentUId, service)))
                .Tap(orchestrator => orchestrator.Start()).Ignore();
        }

        /// <summary>
        /// Unlike RemoveFromDevice, no tree lookup is needed; the orchestrator receives only the
        /// confirmation service.
        /// </summary>
        private Task RemoveFromProject(NewProjectTreeItemViewModel removing, Guid componentUId, CompletionHeader header, Func<IRemoveComponentService, IOrchestrator> configureFor)
        {
            var service = Some(_removeComponentOrchestratorFactory.Create(new(removing.ToConfirmationKey(), removing.ToDialogMessage(), header, removing.ProjectComponentUId), this));

            return service.Map(configureFor).Tap(orchestrator => orchestrator.Start()).Ignore();
        }

        private Task RemoveProgramLink(ProgramLinkViewModel programLink, CompletionHeader header, Func<Guid, IRemoveComponentService, IOrchestrator> configureFor)
        {
            var service = Some(_removeComponentOrchestratorFactory.Create(new(programLink.ToConfirmationKey(), programLink.ToDialogMessage(), header, default, programLink.Name, programLink.Order), this));

            // The owning task is the one whose direct Items contain a link equal to programLink.
            // No such task raises InvalidOperationException, and more than one matching task is
            // outside what SingleOrDefault expects.
            return service.Bind(service =>
                FindViewModel(ViewModel.Items, (TaskViewModel task) => task.Items.OfType<ProgramLinkViewModel>().Any(l => Equals(l, programLink)))
                .ThrowIfNone<InvalidOperationException>()
                .Map(task => configureFor(task.ProjectComponentUId, service)))
                .Tap(orchestrator => orchestrator.Start()).Ignore();
        }

        /// <summary>
        /// Sends the component's UId, plugin URN, current Name and _self to the sync orchestrator.
        /// Forward also receives the component's UId as the one affected.
        /// </summary>
        private Task OnSyncComponentName(PouComponentViewModel? viewModel) =>
            viewModel.AsOption()
                .ToResult(() => new InvalidOperationException())
                .Tap(vm => _projectTreeCoordinator.Forward(header =>
                    _syncComponentNameOrchestratorFactory.Create(new(vm.ProjectComponentUId, vm.PluginUrn.Unwrap(), vm.Name, _self, header)).Start(), [vm.ProjectComponentUId]))
                .MatchError(_errorHandler.Send, default);

        /// <summary>
        /// Collects the Name of every tree item in the project, including this component, so the
        /// rename service receives the full set of existing names alongside the component's
        /// InstanceName.
        /// </summary>
        private Task OnChangeFileNameByComponentName(PouComponentViewModel? viewModel) =>
            viewModel.AsOption()
                .ToResult(() => new InvalidOperationException())
                .Tap(vm => _projectTreeCoordinator.Forward(header =>
                    FindViewModelsFromRoot<NewProjectTreeItemViewModel>(_ => true)
                        .Select(model => model.Name)
                        .ToFList().AsOption()
                        .Tap(allComponentNames =>
                            _changeFileNameByComponentNameServiceFactory.Create(
                                new ChangeFileNameContext(vm.ProjectComponentUId, vm.PluginUrn.Unwrap(), vm.InstanceName, allComponentNames, header)).Start()), [vm.ProjectComponentUId]))
                .MatchError(_errorHandler.Send, default);

        /// <summary>
        /// Only a dragged ProgramViewModel starts a link, using the drop position as its order; any
        /// other dragged item is ignored silently. There is no error-handler route here, and
        /// Forward receives no UId list.
        /// </summary>
        private Task OnItemDroppedOnTask(ViewModelBase draggedItem, TaskViewModel task, int order) =>
            draggedItem.AsOption<ProgramViewModel>()
                .Tap(vm => _projectTreeCoordinator.Forward(header =>
                    _linkProgramToTaskOrchestratorFactory.CreateForLinkByDragAndDrop(
                        new(header, this, task.ProjectComponentUId, order), vm.InstanceName).Start()));

        /// <summary>
        /// Searches the whole tree, starting from the root items of ViewModel.
        /// </summary>
        private Option<T> FindViewModelFromRoot<T>(Func<T, bool> predicate) =>
            FindViewModel<T>(ViewModel.Items, predicate);

        private IEnumerable<T> FindViewModelsFromRoot<T>(Func<T, bool> predicate) =>
            FindViewModels<T>(ViewModel.Items, predicate);

        /// <summary>
        /// Returns one match through SingleOrDefault, so callers rely on the predicate selecting at
        /// most one view model.
        /// </summary>
        private static Option<T> FindViewModel<T>(IEnumerable<ViewModelBase> seed, Func<T, bool> predicate) =>
            GetNestedViewModelsFrom<T>(seed).SingleOrDefault(predicate);

        /// <summary>
        /// Where is deferred, so the tree is walked again each time the result is enumerated.
        /// </summary>
        private static IEnumerable<T> FindViewModels<T>(IEnumerable<ViewModelBase> seed, Func<T, bool> predicate) =>
            GetNestedViewModelsFrom<T>(seed).Where(predicate);

    private static IEnumerable<T> GetNestedViewModelsFrom<T>(IEnumerable<ViewModelBase> seed)
    {
        foreach (ViewModelBase viewModel in seed)
        {
            if (viewModel is T res)
                yield return res;

            if (viewModel is not IComponentContainer container)
                continue;

            foreach (T nested in GetNestedViewModelsFrom<T>(container.Items))
                yield return nested;
        }
    }
    }
}
