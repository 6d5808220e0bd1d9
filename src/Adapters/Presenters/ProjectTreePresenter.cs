/*
 * Backs the project's device tree panel by exposing bindable commands and routing each user action
 * to an orchestrator that a per-action factory builds. Name editing runs through
 * IEditableNameViewModel items: the rename command puts an item into edit mode, commit either
 * starts the rename orchestrator through the coordinator or sends CommitAdding to the
 * stored adding orchestrator, and cancel either sends CancelAdding or restores the original name.
 * Every path turns a bad input into an exception result and hands it to the error handler agent
 * instead of throwing. Drops count only when the target is a task, and most editing commands are
 * disabled while the project view model reports online mode.
 */
using System;
using System.Collections.Immutable;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Application;
using Application.AddNewComponentSaga;
using Application.LinkProgramToTaskSaga;
using Application.Messages;
using CommunityToolkit.Mvvm.Input;
using Dock.Model.Mvvm.Controls;
using FunctionalProgramming;
using MessageBus;
using BrariTix.Infrastructure.Adapters.Validators;
using BrariTix.Infrastructure.Adapters.ViewModels;
using BrariTix.Infrastructure.Adapters.ViewModels.ProjectTree;
using BrariTix.Infrastructure.Adapters.ViewModels.ProjectTree.ModbusMaster;
using BrariTix.Infrastructure.Properties;
using AgentModel.Contract;
using AgentModel.Implementations;
using AgentModel.Messages;
using UniformResourceName;


namespace BrariTix.Infrastructure.Adapters.Presenters
{
    public sealed partial class ProjectTreePresenter : Tool, INameValidator, IAgent
    {
        private readonly IMessageBus _messageBus;
        private readonly IAgent<Exception> _errorHandler;
        private readonly ProjectTreeItemNameValidator _nameValidator;
        private readonly IAgent _documentDock;
        private readonly IRemoveComponentOrchestratorFactory _removeComponentOrchestratorFactory;
        private readonly IImportTagsOrchestratorFactory _importTagsOrchestratorFactory;
        private readonly ISyncComponentNameOrchestratorFactory _syncComponentNameOrchestratorFactory;
        private readonly IChangeFileNameByComponentNameServiceFactory _changeFileNameByComponentNameServiceFactory;
        /// <summary>
        /// Coordinator whose Forward takes a function that builds and starts an orchestrator from a
        /// header, plus the ids of the components that the scenario touches.
        /// </summary>
        private readonly IMessageDispatcherWithConfirmation _projectTreeCoordinator;
        private readonly IRenameComponentOrchestratorFactory _renameComponentOrchestratorFactory;
        private readonly IAddNewComponentOrchestratorFactory _addNewComponentOrchestratorFactory;
        private readonly ILinkProgramToTaskOrchestratorFactory _linkProgramToTaskOrchestratorFactory;
        private readonly IAgent _self;
        private readonly IAgent _documentDockAgent;
        private readonly GenerateInstanceNameService _generateInstanceNameService;

        private bool _isModified;
        /// <summary>
        /// Orchestrator for the component currently being added; committing or cancelling an
        /// AddingViewModel fails with InvalidOperationException while this is None.
        /// </summary>
        private Option<IAgent> _addingComponentOrchestrator;

        public IAsyncRelayCommand CommitChangesCommand { get; }
        public IAsyncRelayCommand CancelChangesCommand { get; }
        public ICommand EditDeviceConnectionSettingsCommand { get; }
        public ICommand EditProjectComponentCommand { get; }
        public IAsyncRelayCommand EditLibraryManagerCommand { get; }
        public ICommand AddProgramLinkToTask { get; }
        public ICommand RemoveComponentCommand { get; }
        public IAsyncRelayCommand RenameComponentCommand { get; }
        public IAsyncRelayCommand SyncComponentNameCommand { get; }
        public IAsyncRelayCommand ChangeFileNameByComponentNameCommand { get; }

        public ProjectViewModel ViewModel { get; }
        internal ViewRegistrator<ConfirmActionPresenter, ConfirmActionViewModel> ConfirmActionView { get; }
        internal ViewRegistrator<ProgramLinkAddingPresenter, ImmutableArray<ViewModels.ProgramLinkAdding.ProgramViewModel>> ProgramLinkAddingView { get; }
        internal ViewRegistrator<MessageData, bool?> MessageView { get; }
        internal ViewRegistrator<ConfiguratorDeviceSelectionPresenter, Option<ConfiguratorDeviceViewModel>> ConfiguratorDeviceSelectionView { get; }

        public ProjectTreePresenter(
            IMessageBus messageBus,
            IAgent<Exception> errorHandler,
            IAgent<LogMessage> logAgent,
            ProjectTreeItemNameValidator nameValidator,
            [InjectAgent(InjectingAgentType.CustomDocumentDock)] IAgent documentDock,
            IRemoveComponentOrchestratorFactory removeComponentOrchestratorFactory,
            IImportTagsOrchestratorFactory importTagsOrchestratorFactory,
            ISyncComponentNameOrchestratorFactory syncComponentNameOrchestratorFactory,
            IChangeFileNameByComponentNameServiceFactory changeFileNameByComponentNameServiceFactory,
            [InjectAgent(InjectingAgentType.UserScenarioCoordinator)] IMessageDispatcherWithConfirmation projectTreeCoordinator,
            IRenameComponentOrchestratorFactory renameComponentOrchestratorFactory,
            IAddNewComponentOrchestratorFactory addNewComponentOrchestratorFactory,
            ILinkProgramToTaskOrchestratorFactory linkProgramToTaskOrchestratorFactory) : this(errorHandler, logAgent, documentDock)
        {
            // The Dock tool id is a fixed string, while the visible title comes from localized
            // resources.
            Id = "Devices";
            Title = Resources.DevicesTabTitle;
            _messageBus = messageBus;
            _errorHandler = errorHandler;
            _nameValidator = nameValidator;
            _documentDock = documentDock;
            _generateInstanceNameService = new GenerateInstanceNameService();
            _removeComponentOrchestratorFactory = removeComponentOrchestratorFactory;
            _importTagsOrchestratorFactory = importTagsOrchestratorFactory;
            _syncComponentNameOrchestratorFactory = syncComponentNameOrchestratorFactory;
            _changeFileNameByComponentNameServiceFactory = changeFileNameByComponentNameServiceFactory;
            _projectTreeCoordinator = projectTreeCoordinator;
            _renameComponentOrchestratorFactory = renameComponentOrchestratorFactory;
            _addNewComponentOrchestratorFactory = addNewComponentOrchestratorFactory;
            _linkProgramToTaskOrchestratorFactory = linkProgramToTaskOrchestratorFactory;

            // The tree starts as a placeholder project with a fixed literal title; the CanExecute
            // predicates below read its IsOnlineModeEnabled flag, so it has to exist before any
            // command is queried.
            ViewModel = new ProjectViewModel("Пустой проект");
            // Commit also needs a name the validator accepts; the other predicates ignore their
            // parameter and check only online mode;
            // AsyncRelayCommand re-evaluates them only when CanExecute is queried again, so
            // switching modes takes effect only after that.
            CommitChangesCommand = new AsyncRelayCommand<IEditableNameViewModel>(OnCommitChanges,
                vm => !ViewModel.IsOnlineModeEnabled && (vm is null || Validation(vm) == ValidationResult.Success));
            CancelChangesCommand = new AsyncRelayCommand<IEditableNameViewModel>(OnCancelChanges,
                _ => !ViewModel.IsOnlineModeEnabled);
            // Connection settings, generic edit and library manager have no predicate, so they
            // stay available in online mode.
            EditDeviceConnectionSettingsCommand = new AsyncRelayCommand<DeviceViewModel>(OnEditConnectionSettings);
            EditProjectComponentCommand = new AsyncRelayCommand<ViewModelBase>(OnEdit);
            EditLibraryManagerCommand = new AsyncRelayCommand<LibraryManagerViewModel>(OnEditLibraryManager);
            AddProgramLinkToTask = new AsyncRelayCommand<TaskViewModel>(OnAddNewProgramLinkToTask,
                _ => !ViewModel.IsOnlineModeEnabled);
            // Removal needs offline mode and an item that implements IRemovable and reports
            // CanRemove; a null or non-removable item yields false through the ?? fallback.
            RemoveComponentCommand = new AsyncRelayCommand<ViewModelBase>(OnRemoveComponent,
                vm => !ViewModel.IsOnlineModeEnabled && ((vm as IRemovable)?.CanRemove() ?? false));
            RenameComponentCommand = new AsyncRelayCommand<IEditableNameViewModel>(OnRenameComponentCommand,
                _ => !ViewModel.IsOnlineModeEnabled);
            // vm?.IsNameSynced == false is false for null, so both sync commands are enabled only
            // for a real POU component whose name is out of sync, whatever the online mode.
            SyncComponentNameCommand = new AsyncRelayCommand<PouComponentViewModel>(OnSyncComponentName,
                vm => vm?.IsNameSynced == false);
            ChangeFileNameByComponentNameCommand = new AsyncRelayCommand<PouComponentViewModel>(OnChangeFileNameByComponentName,
                vm => vm?.IsNameSynced == false);
            ConfirmActionView =
                new ViewRegistrator<ConfirmActionPresenter, ConfirmActionViewModel>();
            ProgramLinkAddingView =
                new ViewRegistrator<ProgramLinkAddingPresenter, ImmutableArray<ViewModels.ProgramLinkAdding.ProgramViewModel>>();
            MessageView = new ViewRegistrator<MessageData, bool?>();
            ConfiguratorDeviceSelectionView =
                new ViewRegistrator<ConfiguratorDeviceSelectionPresenter, Option<ConfiguratorDeviceViewModel>>();
        }

        /// <summary>
        /// Configurator devices and all other tree items are separate name spaces, and each is
        /// checked only against names of its own kind. The item being edited is excluded, so
        /// keeping its current name is not reported as a duplicate. For example, giving a program
        /// the name of a configurator device passes, because configurator devices are filtered out
        /// of the general list. The other items are compared by Name, not by any pending
        /// EditableName.
        /// </summary>
        public ValidationResult Validation(IEditableNameViewModel viewModel)
        {
            return viewModel is not ConfiguratorDeviceViewModel
                ? _nameValidator.Validation(
                    viewModel.EditableName,
                    this.FindViewModelsFromRoot<NewProjectTreeItemViewModel>(vm => vm is not ConfiguratorDeviceViewModel && !vm.Equals(viewModel))
                        .Select(vm => vm.Name))
                : _nameValidator.ConfiguratorDeviceValidation(
                    viewModel.EditableName,
                    this.FindViewModelsFromRoot<ConfiguratorDeviceViewModel>(
                            vm => !vm.Equals(viewModel))
                        .Select(vm => vm.Name));
        }

        /// <summary>
        /// A drop directly onto a task appends at the end: with three programs already linked, the
        /// index passed is 3. Targets that are not tasks are ignored without an error.
        /// </summary>
        public void OnProjectTreeItemDropped(ViewModelBase draggedItem, ViewModelBase dropTarget)
        {
            dropTarget.AsOption<TaskViewModel>()
                .Tap(task => OnItemDroppedOnTask(draggedItem, task, task.Items.Count));
        }

        /// <summary>
        /// Positional drops are accepted only inside a task; the index from the view is passed
        /// through unchanged.
        /// </summary>
        public void OnProjectTreeItemDroppedOnPosition(ViewModelBase draggedItem, ViewModelBase parent, int index)
        {
            parent.AsOption<TaskViewModel>()
                .Tap(task => OnItemDroppedOnTask(draggedItem, task, index));
        }

        /// <summary>
        /// A null parameter becomes InvalidOperationException. The switch arms are tested in order,
        /// so a type that matches both of the first two arms takes the first. A renamed tree item
        /// starts the rename orchestrator through the coordinator, keyed by its component id, and
        /// the outcome is then mapped to Ok. An AddingViewModel sends
        /// CommitAdding to the stored orchestrator. Any
        /// other type fails with NotSupportedException. Every failure ends at the error handler.
        /// </summary>
        private Task OnCommitChanges(
            IEditableNameViewModel? editableNameViewModel)
        {
            return editableNameViewModel.AsOption()
                .ToResult(() => new InvalidOperationException())
                .Bind(
                    model => model switch
                    {
                        NewProjectTreeItemViewModel viewModel =>
                            _projectTreeCoordinator.Forward(
                                header => RenameComponent(model, header),
                                [viewModel.ProjectComponentUId])
                                .Then(() => Prelude.Ok(Unit.Default))
                        ,
                        AddingViewModel =>
                            _addingComponentOrchestrator
                                .ToResult(() => new InvalidOperationException())
                                .Tap(agent => agent.Send(new CommitAdding()))
                                .Map<IAgent, Unit>(_ => Unit.Default),
                        _ => Task.FromResult(Prelude.Failure<Unit>(new NotSupportedException()))
                    })
                .MatchError(
                    _errorHandler.Send);
        }
        
        /// <summary>
        /// A null or empty edited name fails with InvalidOperationException before any orchestrator
        /// is built. Only NewProjectTreeItemViewModel items are renamed, using their component id,
        /// unwrapped plugin URN and the new name. The caller's header is passed along so the rename
        /// reports under the same scenario.
        /// </summary>
        private Task RenameComponent(IEditableNameViewModel editableNameViewModel, CompletionHeader header)
        {
            return Prelude.Some(editableNameViewModel.EditableName)
                .Where(s => !string.IsNullOrEmpty(s))
                .ToResult(() => new InvalidOperationException())
                .Tap(newName =>
                    editableNameViewModel.AsOption<NewProjectTreeItemViewModel>().ToResult(() => new InvalidOperationException())
                        .Tap(viewModel =>
                            _renameComponentOrchestratorFactory.Create(
                                    new RenameComponentContext(viewModel.ProjectComponentUId, viewModel.PluginUrn.Unwrap(), newName, header,
                                            this))
                                .Start()))
                .MatchError(_errorHandler.Send);
        }

        /// <summary>
        /// Cancelling an AddingViewModel is delegated to the stored orchestrator as CancelAdding
        /// and fails if none is held. Every other item is reverted locally and nothing is sent.
        /// </summary>
        private Task OnCancelChanges(
            IEditableNameViewModel? editableNameViewModel)
        {
            return editableNameViewModel.AsOption()
                .ToResult(() => new InvalidOperationException())
                .Bind(
                    vm => vm.AsOption<AddingViewModel>().Match(
                        _ =>
                            _addingComponentOrchestrator.ToResult(() => new InvalidOperationException())
                                .Tap(
                                    agent => agent.Send(new CancelAdding()))
                                .Map<IAgent, Unit>(_ => Unit.Default),
                        () =>
                        {
                            // The unsaved text is dropped, so the next edit starts from the stored
                            // name and validation no longer sees the rejected value.
                            vm.EditableName = vm.OriginalName;
                            vm.IsEditing = false;
                            return Task.FromResult(Prelude.Ok(Unit.Default));
                        }))
                .MatchError(
                    _errorHandler.Send);
        }

        /// <summary>
        /// The edit text is reset before edit mode is switched on, so text left over from an
        /// earlier cancelled or failed edit never appears. For example, after typing "Pump2" and
        /// failing validation, a new rename shows the original name again.
        /// </summary>
        private Task OnRenameComponentCommand(IEditableNameViewModel? viewModel)
        {
            return viewModel.AsOption()
                .ToResult(() => new InvalidOperationException())
                .Tap(model => { model.EditableName = model.OriginalName; })
                .Tap(model => { model.IsEditing = true; })
                .MatchError(_errorHandler.Send);
        }

        /// <summary>
        /// Follows the same coordinator pattern as committing a new item, keyed by the slave
        /// device's component id. The orchestrator also receives the device's unwrapped plugin URN,
        /// and a null device is reported as InvalidOperationException.
        /// </summary>
        private Task OnImportTagsCommand(SlaveDeviceViewModel? slaveDevice)
        {
            return slaveDevice.AsOption()
                .ToResult(() => new InvalidOperationException())
                .Tap(model =>
                    _projectTreeCoordinator.Forward(
                        header =>
                            _importTagsOrchestratorFactory.Create(new ImportTagsContext(this,
                                    model.ProjectComponentUId,
                                    model.PluginUrn.Unwrap(),
                                    header))
                                .Start(),
                        [model.ProjectComponentUId]))
                .MatchError(_errorHandler.Send);
        }
    }
}
