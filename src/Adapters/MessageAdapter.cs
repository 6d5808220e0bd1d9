/*
 * Turns bus commands and events into messages for the presenter agents and sends them on. The
 * constructor keeps one agent reference per destination and registers a handler for each command
 * or event type. Each handler builds the target's own message from the incoming fields and returns
 * that agent's send task. A handler that updates more than one view sends to all of them together
 * with Task.WhenAll, so it finishes only when every send has finished. Library results go to the
 * output footer, and errors that reach the endpoint go to the error-handling agent.
 */
using System.Runtime.InteropServices;
using AgentModel.Contract;
using Application;
using Application.Messages;
using Application.Messages.MainPresenter;
using Application.Messages.MainPresenter.OnlineDebug;
using Application.Messages.ProjectTree;
using Application.Messages.ProjectTree.OnlineDebug;
using AvaloniaEdit;
using Application.Messages.DocumentDock;
using DeviceCommunication.Messages.Events;
using FunctionalProgramming;
using LanguageServerGateway.Contract;
using LibraryManager.Messages.Events;
using MessageBus;
using MessageBus.MessageHeaders;
using OnlineMode.Messages.Events;
using BrariTix.Infrastructure.Adapters.Messages;
using BrariTix.Infrastructure.Adapters.Messages.ProjectTree;
using BrariTix.Infrastructure.Adapters.Messages.Targets;
using BrariTix.Infrastructure.Adapters.Presenters;
using BrariTix.Infrastructure.Adapters.ViewModels;
using BrariTix.Infrastructure.Properties;
using BrariTix.Messages;
using BrariTix.Messages.Commands;
using BrariTix.Messages.CommandResults;
using BrariTix.Messages.Events;
using PluginsBridge.Messages.Events;
using ProjectBuilding.Messages.Events;
using ProjectTree.Messages;
using ProjectTree.Messages.Events;
using Task = System.Threading.Tasks.Task;
using TaskPouType = BrariTix.Infrastructure.Adapters.Messages.ProjectTree.PouType;

namespace BrariTix.Infrastructure.Adapters;

using static Translator;

/// <summary>
/// Keeps no mutable state of its own: every handler reads only the readonly agent references and
/// the incoming message, so handlers share nothing between calls.
/// </summary>
class MessageAdapter : MessageEndPoint
{
    /// <summary>
    /// Each InjectAgent attribute picks which agent instance fills a parameter. All of them are
    /// IAgent, so matching a parameter to the wrong attribute would still compile but route
    /// messages to the wrong view.
    /// </summary>
    public MessageAdapter(IAgent<Exception> errorHandler, 
        [InjectAgent(InjectingAgentType.OutputPresenter)] IAgent outputPresenter,
        [InjectAgent(InjectingAgentType.MainPresenter)] IAgent mainPresenter,
        [InjectAgent(InjectingAgentType.DocumentDock)] IAgent documentDock,
        [InjectAgent(InjectingAgentType.ProjectTreePresenter)] IAgent projectTreePresenter,
        [InjectAgent(InjectingAgentType.UpdateCodeGenerationStateAggregator)] IAgent codeGenerationStateAggregator,
        [InjectAgent(InjectingAgentType.NewProjectPresenter)] IAgent newProjectPresenter,
        ILanguageServerGateway languageServerGateway)
    {
        // The fields are set before any handler is registered, so every registered handler finds
        // its target agent already assigned.
        _errorHandler = errorHandler;
        _outputPresenter = outputPresenter;
        _mainPresenter = mainPresenter;
        _documentDock = documentDock;
        _projectTreePresenter = projectTreePresenter;
        _codeGenerationStateAggregator = codeGenerationStateAggregator;
        _newProjectPresenter = newProjectPresenter;
        _languageServerGateway = languageServerGateway;

        // This is the only path that passes an exception on to the footer. The library events
        // further down send only their text.
        RegisterCommandHandler<BrariTix.Messages.Commands.AddMessageToFooter>(cmd => AddMessageToFooter(cmd.Message, cmd.Exception));
        RegisterCommandHandler<ShowMessageViewCommand>(Handle);
        RegisterCommandHandler<OpenComponentEditorTabCommand>(Handle);
        RegisterCommandHandler<MarkComponentAsUnavailableCommand>(Handle);
        RegisterCommandHandler<UpdateProjectComponentErrorCommand>(Handle);
        RegisterCommandHandler<UpdateProgramLinkErrorCommand>(Handle);
        RegisterCommandHandler<ShowNotificationCommand>(Handle);
        RegisterCommandHandler<ShowOperationProgressWindowCommand>(Handle);
        RegisterCommandHandler<CloseOperationProgressWindowCommand>(Handle);
        // The device events move the shared connection status through NotConnected,
        // Connecting, Online and Offline. Each of their handlers updates the main window and the
        // project tree together.
        RegisterEventHandler<DeviceConnectedEvent>(Handle);
        RegisterEventHandler<DeviceConnectionLostEvent>(Handle);
        RegisterEventHandler<StartPollingFailedEvent>(Handle);
        RegisterEventHandler<DevicePollingStartedEvent>(Handle);
        RegisterEventHandler<DevicePollingPausedEvent>(Handle);
        RegisterEventHandler<CodeGenerationInitializedEvent>(Handle);
        RegisterEventHandler<ProjectBuildingCompletedEvent>(Handle);
        RegisterEventHandler<ProjectToDeviceWritingCompletedEvent>(Handle);
        RegisterEventHandler<PouAddedEvent>(Handle);
        RegisterEventHandler<PouComponentAddedEvent>(Handle);
        RegisterEventHandler<TaskManagerAddedEvent>(Handle);
        RegisterEventHandler<TaskAddedEvent>(Handle);
        RegisterEventHandler<ComponentAddedEvent>(Handle);
        RegisterEventHandler<DeviceAddedEvent>(Handle);
        RegisterEventHandler<ComponentNameChangedEvent>(Handle);
        RegisterEventHandler<ProjectSavedEvent>(Handle);
        RegisterEventHandler<TaskRemovedEvent>(Handle);
        RegisterEventHandler<CommunicationComponentRemovedEvent>(Handle);
        RegisterEventHandler<CommunicationInterfaceRemovedEvent>(Handle);
        RegisterEventHandler<ProgramLinkedToTaskEvent>(Handle);
        RegisterEventHandler<ProjectCreationStartedEvent>(Handle);
        RegisterEventHandler<ProjectCreatedEvent>(Handle);
        RegisterEventHandler<TargetsLoadedEvent>(Handle);
        RegisterEventHandler<ProgramLinkBecomeValidEvent>(Handle);
        RegisterEventHandler<ProgramUnlinkedFromTaskEvent>(Handle);
        RegisterEventHandler<NameMismatchWithFileNameDetectedEvent>(Handle);
        RegisterEventHandler<NameMismatchWithFileNameFixedEvent>(Handle);
        RegisterEventHandler<ProgramLinkOrderChangedEvent>(Handle);
        RegisterEventHandler<ComponentOpeningStartedEvent>(Handle);
        RegisterEventHandler<ComponentOpenedEvent>(Handle);
        RegisterEventHandler<OnlineModeEnabledEvent>(Handle);
        RegisterEventHandler<MultipleUartUsageDetectedEvent>(Handle);
        RegisterEventHandler<MultipleUartUsageFixedEvent>(Handle);
        RegisterEventHandler<AllVariablesUnforcedEvent>(Handle);
        RegisterEventHandler<ForcedOnlineVariablesDiscoveredEvent>(Handle);
        RegisterEventHandler<AllPreparedValuesWrittenEvent>(Handle);
        RegisterEventHandler<VariablePreparedValueDiscoveredEvent>(Handle);
        RegisterEventHandler<ConfiguratorDeviceAddedEvent>(Handle);
        RegisterEventHandler<AttachedLibrariesLoadingFailedEvent>(Handle);
        RegisterEventHandler<LibraryAttachmentCompletedEvent>(Handle);
        RegisterEventHandler<LibraryAttachmentFailedEvent>(Handle);
        RegisterEventHandler<LibraryDetachmentCompletedEvent>(Handle);
        RegisterEventHandler<LibraryDetachmentFailedEvent>(Handle);
        RegisterEventHandler<ComponentRemovedEvent>(Handle);
        RegisterEventHandler<ComponentInstanceNameChangedEvent>(Handle);
        RegisterEventHandler<BreakConnectionStartedEvent>(Handle);
        RegisterEventHandler<LanguageServerFailedEvent>(Handle);
        RegisterEventHandler<ConnectionSettingsNotAppliedEvent>(Handle);
        RegisterEventHandler<DebuggerSuspendedEvent>(Handle);
        RegisterEventHandler<BreakpointsPolledEvent>(Handle);
        // global:: pins this to the ProjectTree.Messages.Events type, so it is not confused with
        // anything of the same name reached through the other imported ProjectTree namespaces.
        RegisterEventHandler<global::ProjectTree.Messages.Events.ProgramStateChangedEvent>(Handle);
    }
    
        /// <summary>
        /// Send returns a Task, and every handler below returns that task unchanged so the bus can
        /// observe when delivery completes.
        /// </summary>
        readonly IAgent<Exception> _errorHandler;
        readonly IAgent _outputPresenter;
        readonly IAgent _mainPresenter;
        readonly IAgent _documentDock;
        readonly IAgent _projectTreePresenter;
        readonly IAgent _codeGenerationStateAggregator;
        readonly IAgent _newProjectPresenter;
        readonly ILanguageServerGateway _languageServerGateway;

        /// <summary>
        /// The tree presenter accepts this event type directly, so it is forwarded without being
        /// translated.
        /// </summary>
        Task Handle(ComponentOpenedEvent ev) => _projectTreePresenter.Send(ev);

        Task Handle(ComponentOpeningStartedEvent ev) =>
            _projectTreePresenter.Send(new AddOpeningComponentToTree(ev.ComponentUId, ev.ParentComponentUId, ev.Name, ev.PluginUrn));

        Task Handle(UpdateProgramLinkErrorCommand c) =>
            _projectTreePresenter.Send(new Messages.ProjectTree.UpdateProgramLinkError(c.TaskComponentUId, c.ProgramOrder, c.ErrorMessage, c.ErrorTitle, c.LinkName, c.Image));

        /// <summary>
        /// HasErrors picks the message. When it is true, the node gets the generic
        /// ProjectTreeItem_ProblemsFound resource text as its error, not any text from the command.
        /// When it is false, AsFixed clears the node's error state for that component id.
        /// </summary>
        Task Handle(UpdateProjectComponentErrorCommand c) =>
            _projectTreePresenter.Send(c.HasErrors
                    ? UpdateProjectTreeItemError.WithError(c.ComponentUId, ProjectTreeNodeMessage.AsError(Resources.ProjectTreeItem_ProblemsFound))
                    : UpdateProjectTreeItemError.AsFixed(c.ComponentUId));

        /// <summary>
        /// Unlike the error update above, this uses the caller's own message and title for the
        /// node.
        /// </summary>
        Task Handle(MarkComponentAsUnavailableCommand c) =>
            _projectTreePresenter.Send(new MarkComponentAsUnavailable(c.ComponentUId, ProjectTreeNodeMessage.AsError(c.ErrorMessage, c.ErrorTitle)));

        /// <summary>
        /// The command is answered through the result channel in its header, so it must carry one,
        /// because both callbacks dereference it with the null-forgiving operator. The success
        /// callback ignores its argument and reports only AsSuccess. The failure callback reports
        /// AsFailure.
        /// </summary>
        Task Handle(OpenComponentEditorTabCommand command) =>
            _documentDock.Send(new ActivateOrOpenTab(command.ProjectComponentUId, command.PluginUrn,
                _ => command.Header.ResultChannel!.Send(OpenComponentEditorTabResult.AsSuccess()),
                () => command.Header.ResultChannel!.Send(OpenComponentEditorTabResult.AsFailure())));

        /// <summary>
        /// These four main-window commands need no translation, so they are forwarded as they are.
        /// </summary>
        Task Handle(ShowMessageViewCommand command) => _mainPresenter.Send(command);
        Task Handle(ShowNotificationCommand command) => _mainPresenter.Send(command);
        Task Handle(ShowOperationProgressWindowCommand command) => _mainPresenter.Send(command);
        Task Handle(CloseOperationProgressWindowCommand command) => _mainPresenter.Send(command);

        Task Handle(BreakConnectionStartedEvent ev) => _mainPresenter.Send(ev);

        /// <summary>
        /// The device status is Offline. The address from the event is kept for display, and the
        /// running flag is forced to false because nothing can be running on a device that has
        /// gone.
        /// </summary>
        Task Handle(DeviceConnectionLostEvent ev) =>
            Task.WhenAll(
                _mainPresenter.Send(new Messages.UpdateDeviceViewModel(ConnectionStatus.Offline, ev.IpAddress, false)),
                _projectTreePresenter.Send(new Application.Messages.ProjectTree.UpdateDeviceConnectionStatus(ConnectionStatus.Offline))
            );

        /// <summary>
        /// Polling has started but not yet succeeded, so both views show Connecting, with the
        /// running flag left false.
        /// </summary>
        Task Handle(DevicePollingStartedEvent ev) =>
            Task.WhenAll(
                _mainPresenter.Send(new Messages.UpdateDeviceViewModel(ConnectionStatus.Connecting, ev.IpAddress, false)),
                _projectTreePresenter.Send(new Application.Messages.ProjectTree.UpdateDeviceConnectionStatus(ConnectionStatus.Connecting))
            );

        /// <summary>
        /// When the controller application is not running, DisableOnlineMode is sent as well.
        /// Otherwise Task.CompletedTask takes its slot so the WhenAll stays the same shape. For
        /// example, with IsApplicationRunning false, three sends happen: DisableOnlineMode,
        /// UpdateDeviceViewModel(Online, ip, false) and tree status Online.
        /// </summary>
        Task Handle(DeviceConnectedEvent ev) =>
            Task.WhenAll(
                ev.IsApplicationRunning ? Task.CompletedTask : _mainPresenter.Send(new Messages.DisableOnlineMode()),
                _mainPresenter.Send(new Messages.UpdateDeviceViewModel(ConnectionStatus.Online, ev.IpAddress, ev.IsApplicationRunning)),
                _projectTreePresenter.Send(new Application.Messages.ProjectTree.UpdateDeviceConnectionStatus(ConnectionStatus.Online))
            );

        Task Handle(DevicePollingPausedEvent ev) =>
            Task.WhenAll(
                _mainPresenter.Send(new Messages.UpdateDeviceViewModel(ConnectionStatus.NotConnected, Application.Properties.Resources.DeviceIdentification_DeviceNotDefined, false)),
                _projectTreePresenter.Send(new Application.Messages.ProjectTree.UpdateDeviceConnectionStatus(ConnectionStatus.NotConnected))
            );

        /// <summary>
        /// No device address exists on this path, so the "device not defined" resource text is
        /// shown in the address field of the view model.
        /// </summary>
        Task Handle(StartPollingFailedEvent ev) =>
            Task.WhenAll(
                _mainPresenter.Send(new Messages.UpdateDeviceViewModel(ConnectionStatus.NotConnected, Application.Properties.Resources.DeviceIdentification_DeviceNotDefined, false)),
                _projectTreePresenter.Send(new Application.Messages.ProjectTree.UpdateDeviceConnectionStatus(ConnectionStatus.NotConnected))
            );

        /// <summary>
        /// The program link is identified by its task component id together with its execution
        /// order, which the tree uses to find the link node.
        /// </summary>
        Task Handle(ProgramLinkBecomeValidEvent ev) =>
            _projectTreePresenter.Send(new MarkProgramLinkAsValid(ev.TaskComponentUId, ev.ProgramExecutionOrder, ev.LinkName, ev.Image));

        Task Handle(ProgramLinkedToTaskEvent ev) =>
            _projectTreePresenter.Send(new LinkProgramToTask(ev.TaskComponentUId, ev.LinkName, ev.ProgramExecutionOrder));

        /// <summary>
        /// Both the old and the new order are sent so the tree can move the existing link node
        /// rather than look it up by its new position.
        /// </summary>
        Task Handle(ProgramLinkOrderChangedEvent ev) =>
            _projectTreePresenter.Send(new UpdateProgramLinkOrder(ev.TaskComponentUId, ev.LinkName, ev.OldOrder, ev.NewOrder));

        /// <summary>
        /// Removing a task also closes its editor tab. The dock's document key is the component id
        /// as a string, so it must match the key that was used when the tab was opened.
        /// </summary>
        Task Handle(TaskRemovedEvent ev) =>
            Task.WhenAll(_documentDock.Send(new CloseDocument(ev.TaskComponentUId.ToString(), true)),
                _projectTreePresenter.Send(new RemoveTaskFromTree(ev.TaskComponentUId)));

        /// <summary>
        /// Uses the same close-tab and remove-node pair as the task removal above.
        /// </summary>
        Task Handle(ComponentRemovedEvent ev) =>
            Task.WhenAll(_documentDock.Send(new CloseDocument(ev.RemovedComponentUId.ToString(), true)),
                         _projectTreePresenter.Send(new RemoveComponentFromTree(ev.RemovedComponentUId)));

        /// <summary>
        /// Uses the same close-tab and remove-node pair, sent to the tree's communication-specific
        /// removal message.
        /// </summary>
        Task Handle(CommunicationComponentRemovedEvent ev) =>
            Task.WhenAll(_documentDock.Send(new CloseDocument(ev.ComponentUId.ToString(), true)),
                         _projectTreePresenter.Send(new RemoveCommunicationFromTree(ev.ComponentUId)));

        Task Handle(CommunicationInterfaceRemovedEvent ev) =>
            Task.WhenAll(_documentDock.Send(new CloseDocument(ev.ComponentUId.ToString(), true)),
                         _projectTreePresenter.Send(new RemoveCommunicationInterfaceFromTree(ev.ComponentUId)));

        /// <summary>
        /// Saving clears the project tree's unsaved marking. Nothing else about the save is passed
        /// on.
        /// </summary>
        Task Handle(ProjectSavedEvent ev) => _projectTreePresenter.Send(new MarkAsSaved());

        /// <summary>
        /// The new name and id are read from the changed component object carried by the event.
        /// </summary>
        Task Handle(ComponentNameChangedEvent ev) =>
            _projectTreePresenter.Send(new UpdateComponentName(ev.ChangedComponent.Name, ev.ChangedComponent.UniqueId));

        Task Handle(ComponentInstanceNameChangedEvent ev) =>
            _projectTreePresenter.Send(new UpdateComponentInstanceName(ev.ComponentUId, ev.NewInstanceName));

        Task Handle(TaskAddedEvent ev) =>
            _projectTreePresenter.Send(new AddTaskToTree(ev.ComponentUId, ev.InstanceName, ev.DisplayName, ev.PluginUrn, ev.TaskManagerUId));

        Task Handle(DeviceAddedEvent ev) =>
            _projectTreePresenter.Send(new AddDeviceToTree(ev.ComponentUId, ev.InstanceName, ev.ModificationName, ev.PluginUrn, ev.ConnectionSettingsPluginUrn, ev.ConnectionSettingsUId));

        /// <summary>
        /// From, a static import from Translator, converts the event's connectable-component
        /// collection into the form the tree message takes. The same conversion is used for
        /// PouAddedEvent.
        /// </summary>
        Task Handle(TaskManagerAddedEvent ev) =>
            _projectTreePresenter.Send(new AddTaskManagerToTree(ev.ComponentUId, ev.InstanceName, From(ev.TaskConnectableComponents), ev.PluginUrn, ev.DeviceCompoentUId));

        Task Handle(ComponentAddedEvent ev) => _projectTreePresenter.Send(ev);
        
        /// <summary>
        /// Every component listed in UartComponents receives the same error icon and texts.
        /// MultipleUartUsageFixedEvent later resets icons one component at a time.
        /// </summary>
        Task Handle(MultipleUartUsageDetectedEvent ev) =>
            ev.UartComponents.ForEach(componentUId => _projectTreePresenter.Send(
                    Application.Messages.ProjectTree.UpdateProjectTreeItemIcon.WithError(
                        componentUId, Resources.RemoveDuplicatedUart, Resources.UartIsAlreadyInUse)));
        
        Task Handle(MultipleUartUsageFixedEvent ev) =>
            _projectTreePresenter.Send(Application.Messages.ProjectTree.UpdateProjectTreeItemIcon.AsDefault(ev.ComponentUId));

        /// <summary>
        /// The runtime class of the component picks the tree's PouType, via the TaskPouType alias,
        /// which is not the same as ProjectTree.Messages.PouType. Any other component class throws
        /// NotSupportedException before anything is sent.
        /// </summary>
        Task Handle(PouComponentAddedEvent ev) =>
            ev.Component switch
            {
                ProgramComponent c => _projectTreePresenter.Send(new AddPouComponentToTree(c.UniqueId, c.Name, c.DisplayName, c.PluginUrn, TaskPouType.Program, c.InstanceName)),
                FunctionComponent c => _projectTreePresenter.Send(new AddPouComponentToTree(c.UniqueId, c.Name, c.DisplayName, c.PluginUrn, TaskPouType.Function, c.InstanceName)),
                FunctionBlockComponent c => _projectTreePresenter.Send(new AddPouComponentToTree(c.UniqueId, c.Name, c.DisplayName, c.PluginUrn, TaskPouType.FunctionBlock, c.InstanceName)),
                _ => throw new NotSupportedException(),
            };
            
        Task Handle(PouAddedEvent ev) =>
            _projectTreePresenter.Send(new AddPouToTree(ev.ComponentUId, ev.DeviceUId, ev.InstanceName, From(ev.ConnectableComponents)));

        Task Handle(ProjectToDeviceWritingCompletedEvent ev) => _mainPresenter.Send(ev);
        Task Handle(ProjectBuildingCompletedEvent ev) => _mainPresenter.Send(ev);
        
        /// <summary>
        /// The language server is reset synchronously before the code-generation aggregator is told
        /// that project creation has started, so that state is cleared before the aggregator
        /// reacts.
        /// </summary>
        Task Handle(ProjectCreationStartedEvent ev)
        {
            _languageServerGateway.Reset();
            return _codeGenerationStateAggregator.Send(ev);
        }

        /// <summary>
        /// Together with project creation started and project created, this is one of the three
        /// events forwarded to the code-generation aggregator.
        /// </summary>
        Task Handle(CodeGenerationInitializedEvent ev) => _codeGenerationStateAggregator.Send(ev);

        /// <summary>
        /// The window title is set from the created project's file name at the same time as the
        /// aggregator is notified.
        /// </summary>
        Task Handle(ProjectCreatedEvent ev) =>
            Task.WhenAll(
                _mainPresenter.Send(new UpdateTitle(ev.FileName, false)),
                _codeGenerationStateAggregator.Send(ev));

        Task Handle(ProgramUnlinkedFromTaskEvent ev) =>
            _projectTreePresenter.Send(new UnlinkProgramFromTask(ev.TaskComponentUId, ev.LinkName, ev.ProgramExecutionOrder));
        
        /// <summary>
        /// The warning title is built with string.Format from the component's instance name. The
        /// node is also marked as having a name out of sync with its file, and the fixed event
        /// below undoes both changes.
        /// </summary>
        Task Handle(NameMismatchWithFileNameDetectedEvent ev) =>
            Task.WhenAll(_projectTreePresenter.Send(Application.Messages.ProjectTree.UpdateProjectTreeItemIcon.WithWarning(ev.ComponentUId, Resources.NameMismatchWarningMessage, string.Format(Resources.NameMismatchWarningTitle, ev.InstanceName))),
                         _projectTreePresenter.Send(new MarkComponentNameAsUnsynced(ev.ComponentUId)));

        Task Handle(NameMismatchWithFileNameFixedEvent ev) =>
            Task.WhenAll(_projectTreePresenter.Send(Application.Messages.ProjectTree.UpdateProjectTreeItemIcon.AsDefault(ev.ComponentUId)),
                         _projectTreePresenter.Send(new MarkComponentNameAsSynced(ev.ComponentUId)));

        /// <summary>
        /// The same message type is sent to both presenters, so the main window and the tree enter
        /// online mode together.
        /// </summary>
        Task Handle(OnlineModeEnabledEvent ev) =>
            Task.WhenAll(_mainPresenter.Send(new EnableOnlineMode()),
                         _projectTreePresenter.Send(new EnableOnlineMode()));

        /// <summary>
        /// Each loaded target becomes a DeviceTargetViewModel with its modifications mapped to
        /// ModificationViewModel. ImmutableCollectionsMarshal.AsImmutableArray wraps each new array
        /// without copying it. Every target is given the same icon asset path.
        /// </summary>
        Task Handle(TargetsLoadedEvent ev) =>
            _newProjectPresenter
                .Send(new UpdateTargetViewModels(ImmutableCollectionsMarshal.AsImmutableArray(ev.LoadedTargets
                    .Select(item => new DeviceTargetViewModel(item.UniqueId, item.DisplayName, item.FileName, ImmutableCollectionsMarshal.AsImmutableArray(item.Modifications
                        .Select(m => new ModificationViewModel(m.Id, m.DisplayName)).ToArray()), "avares://BrariTix.Infrastructure/Assets/avalonia-logo.ico"))
                    .ToArray())));

        Task Handle(AllVariablesUnforcedEvent ev) => _mainPresenter.Send(ev);

        /// <summary>
        /// The event's own contents are not used: the main presenter receives only a parameterless
        /// ForcedVariablesDiscovered.
        /// </summary>
        Task Handle(ForcedOnlineVariablesDiscoveredEvent ev) => HandleForcingVariablesDiscovered();
        Task Handle(VariablePreparedValueDiscoveredEvent ev) => _mainPresenter.Send(ev);
        Task Handle(AllPreparedValuesWrittenEvent ev) => _mainPresenter.Send(ev);

        Task HandleForcingVariablesDiscovered() => _mainPresenter.Send(new ForcedVariablesDiscovered());
        
        Task Handle(ConfiguratorDeviceAddedEvent ev) =>
            _projectTreePresenter.Send(new AddConfiguratorDeviceToTree(ev.ComponentUId, ev.InstanceName, ev.DisplayName, ev.Urn));

        /// <summary>
        /// The five library attachment and detachment outcomes all go to the output footer as text
        /// only, with no exception.
        /// </summary>
        Task Handle(AttachedLibrariesLoadingFailedEvent ev) => AddMessageToFooter(ev.Text);

        Task Handle(LibraryAttachmentCompletedEvent ev) => AddMessageToFooter(ev.Text);

        Task Handle(LibraryAttachmentFailedEvent ev) => AddMessageToFooter(ev.Text);

        Task Handle(LibraryDetachmentCompletedEvent ev) => AddMessageToFooter(ev.Text);

        Task Handle(LibraryDetachmentFailedEvent ev) => AddMessageToFooter(ev.Text);
        
        /// <summary>
        /// Losing the language server shows a notification with the server's error text and header,
        /// and also turns online mode off in the main window.
        /// </summary>
        Task Handle(LanguageServerFailedEvent ev) =>
            Task.WhenAll(_mainPresenter.Send(new ShowNotificationCommand(ev.ErrorMessage, ev.ErrorHeader)),
                         _mainPresenter.Send(new Messages.DisableOnlineMode()));

        /// <summary>
        /// Opens or brings forward the connection settings tab for the component whose settings
        /// were not applied. Success does nothing further, and no failure callback is given.
        /// </summary>
        Task Handle(ConnectionSettingsNotAppliedEvent ev) =>
            _documentDock.Send(new ActivateOrOpenTab(ev.ConnectionSettingsComponentUId, ev.PluginUrn, _ => Task.CompletedTask, null));

        /// <summary>
        /// The sends are chained with Then rather than combined with WhenAll, so the main window
        /// enables debug actions only after the tree's paused marking has been sent.
        /// </summary>
        Task Handle(DebuggerSuspendedEvent ev) =>
            _projectTreePresenter.Send(new MarkTasksAsPaused(ev.TaskComponentUId))
                .Then(() => _mainPresenter.Send(new EnableDebugActions()));
        Task Handle(BreakpointsPolledEvent ev) => _mainPresenter.Send(ev);
        /// <summary>
        /// The tree receives whether the program still has links from tasks, along with the
        /// program's component id.
        /// </summary>
        Task Handle(global::ProjectTree.Messages.Events.ProgramStateChangedEvent ev) => _projectTreePresenter.Send(new ChangeProgramState(ev.ProgramComponentUId, ev.HasLinksFromTasks));
        
        /// <summary>
        /// The exception defaults to null, so callers that pass only text add a plain line to the
        /// output footer.
        /// </summary>
        Task AddMessageToFooter(string text, Exception? exception = null) => _outputPresenter.Send(new OutputPresenter.AddTextLine(text, exception));

    /// <summary>
    /// Exceptions reported to the endpoint as unhandled are handed to the injected error-handling
    /// agent, and its send task is returned.
    /// </summary>
    public override Task UnhandledError(Exception exception) => _errorHandler.Send(exception);
}
