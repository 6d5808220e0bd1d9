/*
 * Presenter for the project tree that turns UI commands into edits of a single ProjectViewModel
 * and sends side effects out through two channels: the message bus for device commands and the
 * document dock agent for opening editor tabs. Most handlers wrap their body in Prelude.TryCatch
 * and hand any caught exception to the error-handler agent through MatchError, so a failure is
 * reported rather than thrown into the command. Commands that change the tree are disabled while
 * ViewModel.IsOnlineModeEnabled is true. The constructor must run before any handler, because it
 * creates ViewModel and the view registrators that the handlers read.
 */
using Application.Messages;
using CommunityToolkit.Mvvm.Input;
using CustomDocumentDock;
using CustomDocumentDock.OpenedTabs;
using CustomDocumentDock.SerializationPipelines.TaskWithLinks;
using DeviceCommunication.Messages.Commands;
using DotnetApplicationSettings;
using Dock.Model.Mvvm.Controls;
using EditorModule.MessageSystem.Commands;
using FunctionalProgramming;
using MessageBus;
using NameValidation.Contract;
using BrariTix.Infrastructure.Adapters.Extensions;
using BrariTix.Infrastructure.Adapters.Helpers;
using BrariTix.Infrastructure.Adapters.Validators;
using BrariTix.Infrastructure.Adapters.ViewModels;
using BrariTix.Infrastructure.Adapters.ViewModels.AddProgramLink;
using BrariTix.Infrastructure.Adapters.ViewModels.ProjectTree;
using BrariTix.Infrastructure.Properties;
using PluginsBridge.Messages.Commands;
using ProjectTree.Messages.Commands;
using ProjectTree.Messages.Queries;
using System.Collections.Immutable;
using System.ComponentModel.DataAnnotations;
using System.Windows.Input;
using UniformResourceName;
using AgentModel.Contract;
using BrariTix.Messages.Queries;
 

namespace BrariTix.Infrastructure.Adapters.Presenters;

public sealed partial class ProjectTreePresenter : Tool, INameValidator, IAgent
{
  private readonly ProjectTreeItemNameValidator _nameValidator;
  private readonly IMessageBus _messageBus;
  private readonly IAgent<Exception> _errorHandler;
  private readonly ISettingsProvider _settingsProvider;
  /// <summary>
  /// Tab requests (ActivateOrOpenTab) go through this agent, while device connection commands go
  /// through _messageBus instead.
  /// </summary>
  private readonly IAgent _documentDock;
  private readonly GenerateInstanceNameService _generateInstanceNameService;
  private readonly IAgent _self;
  private readonly IAgent _documentDockAgent;
  private bool _isModified;

  /// <summary>
  /// Chains to the three-argument constructor first, so these assignments run after that
  /// constructor's body.
  /// </summary>
  public ProjectTreePresenter(
    IMessageBus messageBus,
    IAgent<Exception> errorHandler,
    IAgent<LogMessage> logAgent,
    ProjectTreeItemNameValidator nameValidator,
    ISettingsProvider settingsProvider,
    [InjectAgent(InjectingAgentType.CustomDocumentDock)] IAgent documentDock)
    : this(errorHandler, logAgent, documentDock)
  {
    Id = "Devices";
    Title = Resources.DevicesTabTitle;

    _messageBus = messageBus;
    _errorHandler = errorHandler;
    _nameValidator = nameValidator;
    _settingsProvider = settingsProvider;
    _documentDock = documentDock;
    _generateInstanceNameService = new GenerateInstanceNameService();

    // ViewModel is get-only, so this instance stays the root that every FindViewModelFromRoot
    // search and every Validation call walks.
    ViewModel = new ProjectViewModel("Пустой проект");

    // The can-execute predicate ignores its argument and only checks online mode, so any item can
    // be committed while the project is offline.
    CommitChangesCommand = new AsyncRelayCommand<IEditableNameViewModel>(
      OnCommitChanges,
      _ => !ViewModel.IsOnlineModeEnabled);

    CancelChangesCommand = new AsyncRelayCommand<IEditableNameViewModel>(
      OnCancelChanges,
      _ => !ViewModel.IsOnlineModeEnabled);

    EditDeviceConnectionSettingsCommand = new AsyncRelayCommand<DeviceViewModel>(
      OnEditConnectionSettings);

    EditProjectComponentCommand = new AsyncRelayCommand<ViewModelBase?>(
      OnEdit);

    AddProgramLinkToTask = new AsyncRelayCommand<TaskViewModel>(
      OnAddNewProgramLinkToTask,
      _ => !ViewModel.IsOnlineModeEnabled);

    // Removal needs offline mode and a removable item. An argument that is not a
    // NewProjectTreeItemViewModel, null included, makes the cast yield null, and "?? true" then
    // treats it as removable.
    RemoveComponentCommand = new AsyncRelayCommand<ViewModelBase>(
      OnRemoveComponent,
      vm =>
        !ViewModel.IsOnlineModeEnabled &&
        ((vm as NewProjectTreeItemViewModel)?.IsRemovable ?? true));

    RenameComponentCommand = new AsyncRelayCommand<IEditableNameViewModel>(
      OnRenameComponentCommand,
      _ => !ViewModel.IsOnlineModeEnabled);

    // These registrators are handed to view models when a dialog is needed. For example,
    // OnAddNewProgramLinkToTask passes ProgramLinkAddingView.
    ConfirmActionView = new ViewRegistrator<ConfirmActionPresenter, ConfirmActionViewModel>();
    ProgramLinkAddingView = new ViewRegistrator<ProgramLinkAddingPresenter, ImmutableArray<ProgramViewModel>>();
    MessageView = new ViewRegistrator<MessageData, bool?>();
  }

  public ICommand EditDeviceConnectionSettingsCommand { get; }

  public ICommand EditProjectComponentCommand { get; }

  public ICommand AddProgramLinkToTask { get; }

  public ICommand RemoveComponentCommand { get; }

  public IAsyncRelayCommand RenameComponentCommand { get; }

  public IAsyncRelayCommand CommitChangesCommand { get; }

  public IAsyncRelayCommand CancelChangesCommand { get; }

  public ProjectViewModel ViewModel { get; }

  internal ViewRegistrator<ConfirmActionPresenter, ConfirmActionViewModel> ConfirmActionView { get; }

  internal ViewRegistrator<ProgramLinkAddingPresenter, ImmutableArray<ProgramViewModel>> ProgramLinkAddingView { get; }

  internal ViewRegistrator<MessageData, bool?> MessageView { get; }

  /// <inheritdoc />
  public ValidationResult Validation(IEditableNameViewModel viewModel)
  {
    // Collects the names of every NewProjectTreeItemViewModel nested under the root, leaving out
    // the item being validated. Without that exclusion, committing an unchanged name would collide
    // with the item's own name.
    return _nameValidator.Validation(
      viewModel.EditableName,
      GetNestedViewModelsFrom<NewProjectTreeItemViewModel>(ViewModel.Items)
        .Where(item => !item.Equals(viewModel))
        .Select(item => item.Name));
  }

  /// <summary>
  /// The insertion index is the task's current child count, so the dragged item is placed after the
  /// last child. For example, a task holding 3 items gets index 3.
  /// </summary>
  public void OnProjectTreeItemDropped(ViewModelBase? draggedItem, ViewModelBase? dropTarget)
  {
    dropTarget
      .AsOption()
      .Map(target => target as TaskViewModel)
      .Tap(task => OnItemDroppedOnTask(draggedItem, task, task.Items.Count));
  }

  /// <summary>
  /// Same as a drop on a node, except the drop position supplies the index and the parent task
  /// receives the item.
  /// </summary>
  public void OnProjectTreeItemDroppedOnPosition(ViewModelBase? draggedItem, ViewModelBase? parent, int index)
  {
    parent
      .AsOption()
      .Map(target => target as TaskViewModel)
      .Tap(task => OnItemDroppedOnTask(draggedItem, task, index));
  }

  /// <summary>
  /// Covers two cases. An item in edit mode (IsEditing true) is an existing component being
  /// renamed. Any other item is a new entry whose plugin URN decides which component to create.
  /// </summary>
  private Task OnCommitChanges(IEditableNameViewModel editableNameViewModel)
  {
    Result<Unit> result =
      Prelude.TryCatch(
        () =>
        {
          ValidationResult validationResult = Validation(editableNameViewModel);

          // ValidationResult.Success is null, so any non-null result counts as a failure. In that
          // case the commit does nothing and the item stays in its current edit state.
          if (validationResult == ValidationResult.Success)
          {
            switch (editableNameViewModel.IsEditing)
            {
              case true:
                Option<ProjectComponent> projectComponent =
                  FindViewModelFromRoot<ProjectComponent>(item => item.ProjectComponentUId == editableNameViewModel.UId);

                projectComponent.Tap(component =>
                {
                  // The name is normalised by PrepareInstanceName before it is stored. Both view
                  // model names are then copied back from the component, so the tree shows the
                  // stored name rather than the raw typed text.
                  component.Name = PrepareInstanceName(editableNameViewModel.EditableName);
                  editableNameViewModel.OriginalName = component.Name;
                  editableNameViewModel.EditableName = component.Name;
                  editableNameViewModel.IsEditing = false;
                });

                break;
              case false:
                // An item without a PluginUrn gives an empty option, and Match then takes the
                // no-op branch, so nothing is created.
                Option<PluginType> pluginType =
                  editableNameViewModel.PluginUrn.Map(urn => new PluginType(urn.ToString()));

                pluginType
                  .Match(
                    OnCreateGeneralComponent,
                    () => Task.CompletedTask);

                break;
              default:
                throw new ArgumentOutOfRangeException();
            }
          }
        });

    // Exceptions raised by validation, lookup or renaming become an error result that goes to
    // _errorHandler. The returned task is what the async command awaits.
    return result.MatchError(_errorHandler.Send);
  }

  /// <summary>
  /// A null argument throws, and the TryCatch turns that into a reported error. An AddingViewModel
  /// placeholder is removed from its container. If no container holds it, that is also reported as
  /// an error.
  /// </summary>
  private Task OnCancelChanges(IEditableNameViewModel editableNameViewModel) => Prelude
    .TryCatch(
      () =>
      {
        if (editableNameViewModel == null)
        {
          throw new InvalidOperationException();
        }

        editableNameViewModel
          .AsOption<AddingViewModel>()
          .Match(
            addingViewModel =>
            {
              FindParentComponentContainer(addingViewModel, ViewModel)
                .Match(
                  parent => parent.Items.Remove(addingViewModel),
                  () => throw new InvalidOperationException());
            },
            () =>
            {
              // Restores the last committed name and leaves edit mode, so the typed text is
              // discarded.
              editableNameViewModel.EditableName = editableNameViewModel.OriginalName;
              editableNameViewModel.IsEditing = false;
            });
      })
    .MatchError(_errorHandler.Send);

  private Task OnRenameComponentCommand(IEditableNameViewModel viewModel) => Prelude
    .TryCatch(
      () =>
      {
        if (viewModel == null)
        {
          throw new InvalidOperationException();
        }

        // Seeds the edit box from the committed name, so text left from an earlier cancelled edit
        // does not reappear.
        viewModel.EditableName = viewModel.OriginalName;
        viewModel.IsEditing = true;
        return Task.CompletedTask;
      })
    .MatchError(_errorHandler.Send);

  /// <summary>
  /// Unlike the neighbouring handlers, a null or non-tree-item argument is ignored quietly here
  /// instead of being reported. A tab is requested only when the item has a plugin URN, and the tab
  /// is keyed by the component UId.
  /// </summary>
  private Task OnEdit(ViewModelBase? viewModel) => Prelude
    .TryCatch(
      () =>
      {
        if (viewModel is not NewProjectTreeItemViewModel item)
        {
          return Task.CompletedTask;
        }

        Option<Urn> architecturePluginName = item.PluginUrn;

        return architecturePluginName.Match(
          editorPluginName => _documentDock
            .Send(new ActivateOrOpenTab(item.ProjectComponentUId, editorPluginName)),
          () => Task.CompletedTask);
      })
    .MatchError(_errorHandler.Send);

  /// <summary>
  /// The tab is keyed by the device's connection-settings UId and URN, not by the device itself, so
  /// this opens the settings editor.
  /// </summary>
  private Task OnEditConnectionSettings(DeviceViewModel? viewModel) => Prelude
    .TryCatch(
      () =>
      {
        if (viewModel == null)
        {
          throw new InvalidOperationException();
        }

        return _documentDock.Send(new ActivateOrOpenTab(
          viewModel.ConnectionSettingsUId,
          viewModel.ConnectionSettingsPluginUrn));
      })
    .MatchError(_errorHandler.Send);

  /// <summary>
  /// Sends the same settings UId/URN pair that OnEditConnectionSettings uses, but over the message
  /// bus as a ConnectToDeviceCommand. A null device is reported as an error.
  /// </summary>
  public Task OnConnect(DeviceViewModel? viewModel) => Prelude
    .TryCatch(
      () =>
      {
        Option<DeviceViewModel> device = viewModel.AsOption();

        return device
          .Match(
            d => _messageBus.Send(new ConnectToDeviceCommand(
              d.ConnectionSettingsUId,
              d.ConnectionSettingsPluginUrn)),
            () => throw new InvalidOperationException());
      })
    .MatchError(_errorHandler.Send);

  /// <summary>
  /// This handler has no TryCatch, so a failure from Send reaches the caller instead of
  /// _errorHandler.
  /// </summary>
  public Task OnDisconnect() => _messageBus.Send(new PauseDevicePollingCommand());

  /// <summary>
  /// Both the component and a PouViewModel with the given UId must exist, otherwise an error is
  /// reported. The limit message is formatted only when MaxCount has a value; for example, MaxCount
  /// 4 gives CannotAddProgramDueLimit filled with 4. Without a limit the message is an empty
  /// string.
  /// </summary>
  private Task OnAddToPou(Option<ConnectableComponent> component, Guid componentUId) => Prelude
    .TryCatch(
      () => component.Match(
        addingComponent =>
        {
          Option<PouViewModel> selectedPou = FindViewModelFromRoot<PouViewModel>(
            pouViewModel => pouViewModel.ProjectComponentUId == componentUId);

          return selectedPou.Match(
            pou => AddNewComponent(
              addingComponent,
              pou,
              pou.MaxCount.Match(
                max => string.Format(Resources.CannotAddProgramDueLimit, max),
                () => string.Empty), pou.MaxCount),
            () => throw new InvalidOperationException());
        },
        () => throw new InvalidOperationException()))
    .MatchError(_errorHandler.Send);

  /// <summary>
  /// Follows the same lookup-and-limit pattern as OnAddToPou, with the communication container and
  /// its own limit text.
  /// </summary>
  private Task OnAddToCommunication(Option<ConnectableComponent> component, Guid componentUId) => Prelude
    .TryCatch(
      () => component.Match(
        addingComponent =>
        {
          Option<CommunicationViewModel> selectedCommunication =
            FindViewModelFromRoot<CommunicationViewModel>(c => c.ProjectComponentUId == componentUId);

          return selectedCommunication.Match(
            communication => AddNewComponent(
              addingComponent,
              communication,
              communication.MaxCount.Match(
                max => string.Format(Resources.CannotAddCommunicationComponentDueLimit, max),
                () => string.Empty), communication.MaxCount),
            () => throw new InvalidOperationException());
        },
        () => throw new InvalidOperationException()))
    .MatchError(_errorHandler.Send);

  /// <summary>
  /// The caller supplies the overflow text, instead of it being built from resources and MaxCount
  /// as in the sibling handlers.
  /// </summary>
  private Task OnAddToModbusComponent(
    Option<ConnectableComponent> component,
    Guid componentUId,
    string overFlowMessage) => Prelude
    .TryCatch(
      () => component.Match(
        addingComponent =>
        {
          Option<ModbusComponentViewModel> selectedComponent = FindViewModelFromRoot<ModbusComponentViewModel>(
            modbusComponent => modbusComponent.ProjectComponentUId == componentUId);

          return selectedComponent.Match(
            modbusComponent => AddNewComponent(addingComponent, modbusComponent, overFlowMessage, modbusComponent.MaxCount),
            () => throw new InvalidOperationException());
        },
        () => throw new InvalidOperationException()))
    .MatchError(_errorHandler.Send);

  /// <summary>
  /// The limit message uses the cycle-task resource, and the task manager's MaxCount is passed on
  /// as the cap.
  /// </summary>
  private Task OnAddToTaskManager(Option<ConnectableComponent> component, Guid componentUId) => Prelude
    .TryCatch(
      () => component.Match(
        addingComponent =>
        {
          Option<TaskManagerViewModel> selectedTaskManager = FindViewModelFromRoot<TaskManagerViewModel>(
            taskManager => taskManager.ProjectComponentUId == componentUId);

          return selectedTaskManager.Match(
            tm => AddNewComponent(
              addingComponent,
              tm,
              tm.MaxCount.Match(
                max => string.Format(Resources.CannotAddCycleTaskDueLimit, max),
                () => string.Empty), tm.MaxCount),
            () => throw new InvalidOperationException());
        },
        () => throw new InvalidOperationException()))
    .MatchError(_errorHandler.Send);

  /// <summary>
  /// A null task fails at the null-forgiving dereference. Otherwise the task view model runs the
  /// program-link dialog through ProgramLinkAddingView, with this presenter passed as the second
  /// argument.
  /// </summary>
  private Task OnAddNewProgramLinkToTask(TaskViewModel? task) => Prelude
    .TryCatch(async () => await task!.RequestNewProgramLink(ProgramLinkAddingView, this))
    .MatchError(_errorHandler.Send);
}
