/*
 * Translates bus commands and domain events from device communication, project building, project
 * tree editing and online mode into presenter-specific messages, then forwards them to injected UI
 * agents. The constructor binds every message type to a private Handle overload. Each handler
 * either passes the incoming message through unchanged or builds a presenter message from its
 * fields. When one event touches several views, the sends are combined with Task.WhenAll so the
 * handler's task finishes only after every target agent has accepted its message. Exceptions that
 * the endpoint reports as unhandled are routed to the error-handling agent.
 */
using System;
using CustomDocumentDock;
using System.Collections.Immutable;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using AgentModel.Contract;
using BrariTix.Application;
using FunctionalProgramming;
using MessageBus;
using Ninject;
using BrariTix.Application.Messages;
using BrariTix.Infrastructure.Adapters.Messages;
using BrariTix.Infrastructure.Adapters.Messages.ProjectTree;
using BrariTix.Infrastructure.Adapters.Presenters.OutputPresenter;
using BrariTix.Infrastructure.Adapters.ViewModels;
using BrariTix.Infrastructure.Properties;
using BrariTix.Messages.Commands;
using DeviceCommunication.Messages.Events;
using DeviceCommunication.Messages.Events.OnlineMode;
using BrariTix.Messages.Events;
using ProjectBuilding.Messages.Events;
using ProjectTree.Messages;
using ProjectTree.Messages.Events;

namespace BrariTix.Infrastructure.Adapters;

/// <summary>
/// Message endpoint that only routes: it keeps no state of its own beyond the agent references it
/// received at construction, and every handler returns the task of the send it starts.
/// </summary>
class MessageAdapter : MessageEndPoint
{
    /// <summary>
    /// Receives exceptions passed to UnhandledError; it is the only agent typed on Exception rather
    /// than on untyped messages.
    /// </summary>
    private readonly IAgent<Exception> _errorHandler;
    /// <summary>
    /// Target for footer text lines built from AddMessageToFooter commands.
    /// </summary>
    private readonly IAgent _outputPresenter;
    /// <summary>
    /// Main window target: device status, title updates, notifications, build and write completion
    /// and online-mode value events.
    /// </summary>
    private readonly IAgent _mainPresenter;
    /// <summary>
    /// Target for tab activation and for closing the tabs of components that were removed from the
    /// project.
    /// </summary>
    private readonly IAgent _documentDock;
    /// <summary>
    /// Project tree target; it receives most of the events and commands registered below.
    /// </summary>
    private readonly IAgent _projectTreePresenter;
    /// <summary>
    /// Receives the three project-creation and code-generation events unchanged.
    /// </summary>
    private readonly IAgent _codeGenerationStateAggregator;
    /// <summary>
    /// Receives the device target list built when targets are loaded.
    /// </summary>
    private readonly IAgent _newProjectPresenter;
    /// <summary>
    /// Reset synchronously when a project creation starts.
    /// </summary>
    private readonly ILanguageServerGateway _languageServerGateway;

    /// <summary>
    /// The InjectAgent attributes pick which IAgent instance fills each parameter, so swapping two
    /// of them would send messages to the wrong view without any compile error.
    /// </summary>
    public MessageAdapter(
        IAgent<Exception> errorHandler,
        [InjectAgent(InjectingAgentType.OutputPresenter)] IAgent outputPresenter,
        [BrariTix.Application.InjectAgent(BrariTix.Application.InjectingAgentType.MainPresenter)] IAgent mainPresenter,
        [BrariTix.Application.InjectAgent(BrariTix.Application.InjectingAgentType.DocumentDock)] IAgent documentDock,
        [InjectAgent(InjectingAgentType.ProjectTreePresenter)] IAgent projectTreePresenter,
        [InjectAgent(InjectingAgentType.UpdateCodeGenerationStateAggregator)] IAgent codeGenerationStateAggregator, 
        [BrariTix.Application.InjectAgent(BrariTix.Application.InjectingAgentType.NewProjectPresenter)] IAgent newProjectPresenter,
        ILanguageServerGateway languageServerGateway)
    {
        _errorHandler = errorHandler;
        _outputPresenter = outputPresenter;
        _mainPresenter = mainPresenter;
        _documentDock = documentDock;
        _projectTreePresenter = projectTreePresenter;
        _codeGenerationStateAggregator = codeGenerationStateAggregator;
        _newProjectPresenter = newProjectPresenter;
        _languageServerGateway = languageServerGateway;
        
        // Each registration is resolved at compile time to the private Handle overload whose
        // parameter type matches, so a new message needs both a registration here and a matching
        // overload below.
        RegisterCommandHandler<AddMessageToFooter>(Handle);
        RegisterCommandHandler<ShowMessageViewCommand>(Handle);
        RegisterCommandHandler<OpenComponentEditorTabCommand>(Handle);
        RegisterCommandHandler<MarkComponentAsUnavailableCommand>(Handle);
        RegisterCommandHandler<UpdateProjectComponentErrorCommand>(Handle);
        RegisterCommandHandler<UpdateProgramLinkErrorCommand>(Handle);
        RegisterCommandHandler<ShowNotificationCommand>(Handle);

        //device
        RegisterEventHandler<DeviceConnectedEvent>(Handle);
        // Device events map to connection states: Connected and PollingStarted keep the device IP,
        // Disconnected reports ConnectionFailed, and PollingPaused and StartPollingFailed both
        // fall back to NotConnected.
        RegisterEventHandler<DeviceDisconnectedEvent>(Handle);
        RegisterEventHandler<DevicePollingPausedEvent>(Handle);
        RegisterEventHandler<StartPollingFailedEvent>(Handle);
        RegisterEventHandler<DevicePollingStartedEvent>(Handle);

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
        RegisterEventHandler<PouComponentRemovedEvent>(Handle);
        RegisterEventHandler<ProgramLinkedToTaskEvent>(Handle);
        RegisterEventHandler<LinkOfNonExistentProgramToTaskCreatedEvent>(Handle);
        RegisterEventHandler<ComponentNotAddedEvent>(Handle);
        RegisterEventHandler<ProjectCreationStartedEvent>(Handle);
        RegisterEventHandler<ProjectCreatedEvent>(Handle);
        RegisterEventHandler<TargetsLoadedEvent>(Handle);
        RegisterEventHandler<ProgramLinkBecomeValidEvent>(Handle);
        RegisterEventHandler<ProgramUnlinkedFromTaskEvent>(Handle);
        RegisterEventHandler<ProgramLinkOrderChangedEvent>(Handle);
        RegisterEventHandler<ComponentOpeningStartedEvent>(Handle);
        RegisterEventHandler<ComponentOpenedEvent>(Handle);
        RegisterEventHandler<DeviceOnlineModeEnabledEvent>(Handle);
        RegisterEventHandler<MultipleUartUsageDetectedEvent>(Handle);
        RegisterEventHandler<MultipleUartUsageFixedEvent>(Handle);
        //Online Mode
        RegisterEventHandler<AllVariablesUnforcedEvent>(Handle);
        RegisterEventHandler<ForcedOnlineVariablesDiscoveredEvent>(Handle);
        RegisterEventHandler<ForcedOnlineVariableDiscoveredEvent>(Handle);
        RegisterEventHandler<AllPreparedValuesWrittenEvent>(Handle);
        RegisterEventHandler<VariableReadyToWriteToDeviceEvent>(Handle);
        RegisterEventHandler<ProjectCreationEndedEvent>(Handle);
    }

    private Task Handle(ComponentOpenedEvent ev)
    {
        // Passed through unchanged, unlike ComponentOpeningStartedEvent, which is rebuilt into a
        // tree-specific message.
        return _projectTreePresenter.Send(ev);
    }

    private Task Handle(ComponentOpeningStartedEvent ev)
    {
        // Adds a placeholder node while the component is opening, using the parent UId to place it
        // in the tree.
        return _projectTreePresenter.Send(new AddOpeningComponentToTree(ev.ComponentUId, ev.ParentComponentUId, ev.Name, ev.PluginUrn));
    }

    private Task Handle(UpdateProgramLinkErrorCommand c)
    {
        // The program order and name together identify which link under the task node receives the
        // error.
        return _projectTreePresenter.Send(new UpdateProgramLinkError(c.TaskComponentUId, c.ProgramOrder, c.ErrorMessage, c.ErrorTitle, c.ProgramName, c.Image));
    }
    
    private Task Handle(UpdateProjectComponentErrorCommand c)
    {
        // Only the HasErrors flag is used: true attaches a generic "problems found" text with no
        // title, false clears the error, so any detailed error text the command carries is not
        // shown in the tree.
        return _projectTreePresenter.Send(c.HasErrors
            ? UpdateProjectTreeItemError.WithError(c.ComponentUId,
                new ProjectTreeNodeError(Resources.ProjectTreeItem_ProblemsFound, null, null))
            : UpdateProjectTreeItemError.AsFixed(c.ComponentUId));
    }
    
    private Task Handle(MarkComponentAsUnavailableCommand c)
    {
        // The command's own message and title are shown on the node, unlike the generic text used
        // for component errors above.
        return _projectTreePresenter.Send(new MarkComponentAsUnavailable(c.ComponentUId, new ProjectTreeNodeError(c.ErrorMessage, c.ErrorTitle, null)));
    }

    private Task Handle(OpenComponentEditorTabCommand command)
    {
        // The plugin URN travels with the UId so the dock can open a tab of the right editor kind
        // if none is open yet.
        return _documentDock.Send(new ActivateOrOpenTab(command.ProjectComponentUId, command.PluginUrn));
    }

    private Task Handle(AddMessageToFooter c)
    {
        return _outputPresenter.Send(new AddTextLine(c.Message, c.Exception));
    }

    private Task Handle(ShowMessageViewCommand command)
    {
        return _mainPresenter.Send(command);
    }

    private Task Handle(ShowNotificationCommand command)
    {
        return _mainPresenter.Send(command);
    }
    
    /// <summary>
    /// Keeps the last known IP so the main view can show which device was lost. The main and tree
    /// presenters are sent different UpdateDeviceViewModel types from separate namespaces.
    /// </summary>
    private Task Handle(DeviceDisconnectedEvent ev)
    {
        return Task.WhenAll(
            _mainPresenter.Send(new Messages.UpdateDeviceViewModel(ConnectionStatus.ConnectionFailed, ev.IpAddress, false)),
            _projectTreePresenter.Send(new Messages.ProjectTree.UpdateDeviceViewModel(ConnectionStatus.ConnectionFailed))
        );
    }
    private Task Handle(DevicePollingStartedEvent ev)
    {
        return Task.WhenAll(
            _mainPresenter.Send(new Messages.UpdateDeviceViewModel(ConnectionStatus.ConnectionStarted, ev.IpAddress, false)),
            _projectTreePresenter.Send(new Messages.ProjectTree.UpdateDeviceViewModel(ConnectionStatus.ConnectionStarted))
        );
    }
    
    private Task Handle(DeviceConnectedEvent ev)
    {
        // Only a confirmed connection forwards IsApplicationRunning; every other device state
        // sends false.
        return Task.WhenAll(
            _mainPresenter.Send(new Messages.UpdateDeviceViewModel(ConnectionStatus.Connected, ev.IpAddress, ev.IsApplicationRunning)),
            _projectTreePresenter.Send(new Messages.ProjectTree.UpdateDeviceViewModel(ConnectionStatus.Connected))
        );
    }

    private Task Handle(DevicePollingPausedEvent ev)
    {
        // The IP is replaced by a "device not defined" resource string, so the main view shows no
        // address while polling is paused.
        return Task.WhenAll(
            _mainPresenter.Send(new Messages.UpdateDeviceViewModel(ConnectionStatus.NotConnected, Resources.DeviceIdentification_DeviceNotDefined, false)),
            _projectTreePresenter.Send(new Messages.ProjectTree.UpdateDeviceViewModel(ConnectionStatus.NotConnected))
        );
    }
    
    private Task Handle(StartPollingFailedEvent ev)
    {
        // Same two messages as for a paused poll, so the user sees no difference between a failed
        // start and a pause.
        return Task.WhenAll(
            _mainPresenter.Send(new Messages.UpdateDeviceViewModel(ConnectionStatus.NotConnected, Resources.DeviceIdentification_DeviceNotDefined, false)),
            _projectTreePresenter.Send(new Messages.ProjectTree.UpdateDeviceViewModel(ConnectionStatus.NotConnected))
        );
    }
    
    private Task Handle(ProgramLinkBecomeValidEvent ev)
    {
        // Clears a link error by marking the link valid again; it pairs with the error set by
        // UpdateProgramLinkErrorCommand.
        return _projectTreePresenter.Send(new MarkProgramLinkAsValid(ev.TaskComponentUId, ev.ProgramExecutionOrder, ev.ProgramName, ev.Image));
    }
    
    private Task Handle(ComponentNotAddedEvent ev)
    {
        // Rolls back the node that was added optimistically for a component that the project
        // rejected.
        return _projectTreePresenter.Send(new CancelAddingComponent(ev.ProjectComponentUId));
    }

    private Task Handle(LinkOfNonExistentProgramToTaskCreatedEvent ev)
    {
        // Adds a link entry even though the named program does not exist, so the task still shows
        // it in its execution order.
        return _projectTreePresenter
            .Send(new AddLinkOfNonExistentProgramToTask(ev.TaskComponentUId, ev.ProgramName, ev.Order));
    }

    private Task Handle(ProgramLinkedToTaskEvent ev)
    {
        return _projectTreePresenter
            .Send(new LinkProgramToTask(ev.TaskComponentUId, ev.ProgramName, ev.ProgramExecutionOrder));
    }

    private Task Handle(ProgramLinkOrderChangedEvent ev)
    {
        // Both old and new orders are sent so the presenter can find the link at its old position
        // before moving it.
        return _projectTreePresenter.Send(new UpdateProgramLinkOrder(ev.TaskComponentUId,
            ev.ProgramName, ev.OldOrder, ev.NewOrder));
    }

    private Task Handle(TaskRemovedEvent ev)
    {
        // The tab is closed by the UId's string form while the tree node is removed by the UId
        // itself, and the two sends run together, so neither step waits for the other.
        return Task.WhenAll(
            _documentDock.Send(new CloseDocument(ev.TaskComponentUId.ToString())),
            _projectTreePresenter.Send(new RemoveTaskFromTree(ev.TaskComponentUId))
        );
    }

    private Task Handle(CommunicationComponentRemovedEvent ev)
    {
        // Same close-then-remove pattern as for tasks, with a different tree removal message per
        // component kind.
        return Task.WhenAll(
            _documentDock.Send(new CloseDocument(ev.ComponentUId.ToString())),
            _projectTreePresenter.Send(new RemoveCommunicationFromTree(ev.ComponentUId))
        );
    }

    private Task Handle(CommunicationInterfaceRemovedEvent ev)
    {
        return Task.WhenAll(
            _documentDock.Send(new CloseDocument(ev.ComponentUId.ToString())),
            _projectTreePresenter.Send(new RemoveCommunicationInterfaceFromTree(ev.ComponentUId))
        );
    }

    private Task Handle(PouComponentRemovedEvent ev)
    {
        return Task.WhenAll(
            _documentDock.Send(new CloseDocument(ev.ComponentUId.ToString())),
            _projectTreePresenter.Send(new RemovePouComponentFromTree(ev.ComponentUId))
        );
    }

    private Task Handle(ProjectSavedEvent e)
    {
        // The event's contents are unused; any save marks the whole tree as saved.
        return _projectTreePresenter.Send(new BrariTix.Application.Messages.ProjectTree.MarkAsSaved());
    }
    
    private Task Handle(ComponentNameChangedEvent e)
    {
        // The argument order is new name first, then UId, unlike most tree messages, which start
        // with the UId.
        return _projectTreePresenter.Send(new UpdateComponentName(e.NewName, e.ComponentUId));
    }

    private Task Handle(TaskAddedEvent ev)
    {
        // The maximum count is wrapped with AsOption before being sent.
        return _projectTreePresenter.Send(new AddTaskToTree(ev.ComponentUId, ev.InstanceName, ev.DisplayName, ev.PluginUrn, ev.TaskManagerUId, ev.MaxConnectableComponentsCount.AsOption()));
    }
    
    private Task Handle(DeviceAddedEvent ev)
    {
        return _projectTreePresenter.Send(new AddDeviceToTree(ev.UniqueId, ev.InstanceName, ev.ModificationName, ev.PluginUrn, ev.ConnectionSettingsPluginUrn, ev.ConnectionSettingsUId));
    }

    private Task Handle(TaskManagerAddedEvent ev)
    {
        // The connectable component list and the maximum count are converted before sending, as
        // for PouAddedEvent.
        return _projectTreePresenter.Send(new AddTaskManagerToTree(ev.UniqueId, ev.InstanceName, ev.TaskConnectableComponents.From(), ev.PluginUrn, ev.DeviceCompoentUId, ev.MaxCount.AsOption()));
    }

    private Task Handle(ComponentAddedEvent ev)
    {
        return _projectTreePresenter.Send(ev);
    }

    private Task Handle(MultipleUartUsageDetectedEvent ev)
    {
        // Sends one icon-error update per listed UART component, each with the same "remove
        // duplicated UART" text and "already in use" title.
        return ev.UartComponents.ForEach(e =>
            _projectTreePresenter.Send(UpdateProjectTreeItemIconError.WithError(e,
                new ProjectTreeNodeError(Resources.RemoveDuplicatedUart, Resources.UartIsAlreadyInUse, null))));
    }

    private Task Handle(MultipleUartUsageFixedEvent ev)
    {
        // Clears the icon error of a single component per event, whereas detection marks all the
        // listed components at once.
        return _projectTreePresenter.Send(UpdateProjectTreeItemIconError.AsFixed(ev.ComponentUId));
    }
    
    private Task Handle(PouComponentAddedEvent e)
    {
        return _projectTreePresenter.Send(new AddPouComponentToTree(e.ComponentUId, e.InstanceName, e.DisplayName,
            e.PluginUrn, e.Type));
    }

    private Task Handle(PouAddedEvent e)
    {
        return _projectTreePresenter.Send(new AddPouToTree(e.UniqueId, e.DeviceUId, e.InstanceName,
            e.ConnectableComponents.From(), e.MaxCount.AsOption()));
    }

    private Task Handle(ProjectToDeviceWritingCompletedEvent arg)
    {
        return _mainPresenter.Send(arg);
    }

    private Task Handle(ProjectBuildingCompletedEvent e)
    {
        return _mainPresenter.Send(e);
    }

    private Task Handle(ProjectCreationStartedEvent e)
    {
        // The language server is reset before the event is forwarded. If Reset throws, the
        // aggregator never sees the event and the exception leaves this handler directly instead
        // of through a faulted task.
        _languageServerGateway.Reset();

        return _codeGenerationStateAggregator.Send(e);
    }

    private Task Handle(CodeGenerationInitializedEvent e)
    {
        return _codeGenerationStateAggregator.Send(e);
    }

    private Task Handle(ProjectCreatedEvent e)
    {
        // The title is set from the file name with false passed as its second flag, and the
        // aggregator gets the same event that Created and Initialized already route there.
        return Task.WhenAll(
            _mainPresenter.Send(new BrariTix.Application.Messages.MainPresenter.UpdateTitle(e.FileName, false)),
            _codeGenerationStateAggregator.Send(e));
    }

    private Task Handle(ProgramUnlinkedFromTaskEvent ev)
    {
        return _projectTreePresenter.Send(new UnlinkProgramFromTask(ev.TaskComponentUId, ev.ProgramName, ev.ProgramExecutionOrder));
    }

    private Task Handle(DeviceOnlineModeEnabledEvent ev)
    {
        // Each presenter gets its own EnableOnlineMode instance rather than a shared one.
        return Task.WhenAll(
            _mainPresenter.Send(new EnableOnlineMode()),
            _projectTreePresenter.Send(new EnableOnlineMode()));
    }

    private Task Handle(TargetsLoadedEvent ev)
    {
        // Each loaded target becomes a view model that uses the same fixed icon asset; an empty
        // target list still sends an empty array, which can clear the presenter's list.
        var vms = ev.LoadedTargets
            .Select(item => new DeviceTargetViewModel(
                item.UniqueId,
                item.DisplayName,
                item.FileName,
                item.ModificationNames,
                "avares://BrariTix.Infrastructure/Assets/avalonia-logo.ico")).ToList();
        
        // The list is copied into an immutable array so that the presenter receives a snapshot.
        return _newProjectPresenter.Send(new Messages.Targets.UpdateTargetViewModels(vms.ToImmutableArray()));
    }
    
    private Task Handle(AllVariablesUnforcedEvent ev)
    {
        return _mainPresenter.Send(ev);
    }
    
    private Task Handle(ForcedOnlineVariablesDiscoveredEvent ev)
    {
        // Both discovery events ignore their payload and reduce to the same parameterless message.
        return HandleForcingVariablesDiscovered();
    }
    
    private Task Handle(ForcedOnlineVariableDiscoveredEvent ev)
    {
        return HandleForcingVariablesDiscovered();
    }
    
    private Task Handle(AllPreparedValuesWrittenEvent ev)
    {
        return _mainPresenter.Send(ev);
    }

    private Task Handle(VariableReadyToWriteToDeviceEvent ev)
    {
        return _mainPresenter.Send(ev);
    }

    private Task HandleForcingVariablesDiscovered()
    {
        // Shared by the two forced-variable discovery handlers so the main presenter reacts the
        // same way to a batch or to a single variable.
        return _mainPresenter.Send(new ForcedVariablesDiscovered()); 
    }
    
    private Task Handle(ProjectCreationEndedEvent ev)
    {
        return _mainPresenter.Send(ev);
    }
    
    /// <summary>
    /// Hook of the MessageEndPoint base; it hands the exception to the error agent and returns that
    /// send's task instead of rethrowing.
    /// </summary>
    public override Task UnhandledError(Exception exception)
    {
        return _errorHandler.Send(exception);
    }
}
