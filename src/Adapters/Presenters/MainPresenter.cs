/*
 * Acts as the main window's presenter and message agent. Toolbar commands from the view start work
 * by sending messages to services, the message bus, the project tree presenter and the document
 * dock. Replies come back through handlers registered in the two-argument constructor. Every
 * handler runs on one agent created with the UI thread's scheduler, so handlers can set bindable
 * properties directly. The Can* and Is* flags are the shared state: commands set some of them when
 * work starts, and completion, project creation, reset and online-mode handlers set them back,
 * while the DependsOn-tagged predicates read them to enable toolbar buttons.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Application;
using Application.BoundaryObjects;
using Application.Messages;
using Application.Messages.Headers;
using Application.Messages.MainPresenter;
using Application.Messages.MainPresenter.OnlineDebug;
using Application.Messages.ProjectTree.OnlineDebug;
using Application.RemoveBreakpointsSaga;
using AgentModel;
using AgentModel.Contract;
using AgentModel.Implementations;
using AgentModel.Messages;
using AvaloniaEdit.Utils;
using ExtensionsBridge.Messages;
using EditorModule.MessageSystem;
using Dock.Model.Core;
using FunctionalProgramming;
using MessageBus;
using PluginsBridge.Messages;
using PluginsBridge.Messages.Events;
using ProjectTree.Messages;
using ProjectTree.Messages.Events;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Controls.Notifications;
using Avalonia.Platform.Storage;
using Avalonia.Styling;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Avalonia.Metadata;
using Dock.Model.Controls;
using LanguageServerGateway.Contract;
using OnlineMode.Messages;
using OnlineMode.Messages.CommandResults;
using OnlineMode.Messages.Commands;
using OnlineMode.Messages.Events;
using BrariTix.Infrastructure.Adapters.Messages;
using BrariTix.Infrastructure.Adapters.Messages.ProjectTree;
using BrariTix.Infrastructure.Adapters.Messages.Targets;
using BrariTix.Infrastructure.Adapters.ViewModels;
using BrariTix.Infrastructure.Adapters.ViewModels.NewProject;
using BrariTix.Infrastructure.Details;
using BrariTix.Messages.Commands;
using BrariTix.Infrastructure.Properties;
using DeviceCommunication.Messages.Commands;
using DeviceCommunication.Messages.Events;
using ProjectBuilding.Messages.Events;
using PropertyModels.Extensions;
using UniformResourceName;
using static FunctionalProgramming.Prelude;

namespace BrariTix.Infrastructure.Adapters.Presenters;

/// <summary>
/// Implements the agent interfaces by forwarding every Send and Post to its own internal agents, so
/// outside callers and internal callbacks feed one message queue.
/// </summary>
public class MainPresenter : ObservableObject, IAgent, ISyncAgent, IAgent<ProjectFileSelected>
{
	private readonly IAgent _closeMainViewService;
	private readonly NewProjectPresenter _newProjectPresenter;
	private readonly IDisconnectDeviceService _disconnectDeviceService;
	private readonly ICancellationAgent _cancellationAgent;
	private readonly IAgent _showOpenFileDialogPresenter;
	private readonly IOpenProjectOrchestratorFactory _openProjectOrchestratorFactory;
	private readonly IAgent _projectTreePresenterAgent;

	private readonly IAgent<LoadApplicationInfo> _loadApplicationInfoService;

	private readonly ICreateProjectOrchestratorFactory _createProjectOrchestratorFactory;
	private readonly IMessageDispatcherWithConfirmation _projectCoordinator;

	private readonly IMessageBus _messageBus;
	/// <summary>
	/// Built by the dock factory in the constructor; a null layout throws there, so this is never
	/// null on a fully constructed instance.
	/// </summary>
	private IRootDock _layout;
	private readonly IAgent _outputPresenter;
	private readonly CustomDocumentDock _documentDock;
	/// <summary>
	/// Becomes true when a CodeGenerationInitialized message arrives and gates both building and
	/// writing; it is cleared by ResetProject and by starting the new-project wizard.
	/// </summary>
	private bool _codeGenerationInitialized;
	/// <summary>
	/// Set by StartBuilding and WriteToDevice and cleared only by ProjectBuildingCompletedEvent.
	/// </summary>
	private bool _codeGenerationStarted;
	/// <summary>
	/// Set by WriteToDevice and cleared by ProjectToDeviceWritingCompletedEvent; while true,
	/// building, writing and online mode are all blocked.
	/// </summary>
	private bool _isWriteProjectToDevice;
	private bool _canSaveProject;

	/// <summary>
	/// Stored as ProcessState rather than bool, and CanOpenProject converts both ways. Code that
	/// sets the field directly must raise the change notice itself, as the ProjectFileSelected
	/// handler does.
	/// </summary>
	private ProcessState _canOpenProject = ProcessState.Enabled;
	private bool _canCreateNewProject = true;

	private readonly IReturnAddress _returnAddress;

	/// <summary>
	/// Only one progress window is tracked at a time; a new ShowOperationProgressWindowCommand
	/// replaces whatever is held here.
	/// </summary>
	private Option<OperationProgressPresenter> _operationProgressPresenter = None;
	private readonly IAgent<SaveProject> _saveProjectService;

	/// <summary>
	/// Empty when no plugins were injected, which keeps CanAddConfiguratorDevice false.
	/// </summary>
	private readonly FList<ExtensionPluginCompositionRoot> _extensionPlugins;

	/// <summary>
	/// Set by the ShutdownApplication handler so that the next window-closing event passes through
	/// OnClosing; the ClosingCancelled handler resets it.
	/// </summary>
	private bool _isClosing;

	private readonly IAgent<BuildProject> _buildProjectService;
	private readonly IAgent<WriteProjectToDevice> _writeProjectToDeviceService;
	private readonly IAgent<IUpdatesAgentMessages> _updatesAgent;
	private bool _canEnableOnlineMode;
	private bool _canConnect;
	private bool _canEditConnectionSettings;
	/// <summary>
	/// Like _canOpenProject, this is stored as ProcessState and exposed as a bool through
	/// IsOnlineModeEnabled.
	/// </summary>
	private ProcessState _isOnlineModeEnabled;
	private bool _isProjectLoaded;
	private readonly IRollbackComponentChangesService _rollbackComponentChangesService;
	private readonly IShowDebuggerLocationService _showDebuggerActiveTabService;
	private readonly IRemoveAllBreakpointsServiceFactory _removeAllBreakpointsServiceFactory;
	private bool _isDebugSuspended;

	/// <summary>
	/// The asynchronous agent that dispatches every registered handler; all public Send calls end
	/// here.
	/// </summary>
	private readonly IAgent _self;
	/// <summary>
	/// Wraps _self for Post calls from synchronous code such as the dock's tab-closing event.
	/// Waiting stops it before _self.
	/// </summary>
	private readonly ISyncAgent _syncAgent;
	private readonly IAgent<Exception> _errorAgent;
	private readonly IAgent<LogMessage> _logAgent;

	public bool CanSaveProject
	{
		get => _canSaveProject;
		set => SetProperty(ref _canSaveProject, value);
	}

	public bool CanEnableOnlineMode
	{
		get => _canEnableOnlineMode;
		set => SetProperty(ref _canEnableOnlineMode, value);
	}

	public bool CanConnect
	{
		get => _canConnect;
		set => SetProperty(ref _canConnect, value);
	}

	public bool CanOpenProject
	{
		get => _canOpenProject == ProcessState.Enabled;
		set => SetProperty(ref _canOpenProject, value ? ProcessState.Enabled : ProcessState.Disabled);
	}

	public bool CanCreateNewProject
	{
		get => _canCreateNewProject;
		set => SetProperty(ref _canCreateNewProject, value);
	}

	public bool CanEditConnectionSettings
	{
		get => _canEditConnectionSettings;
		set => SetProperty(ref _canEditConnectionSettings, value);
	}

	/// <summary>
	/// Computed rather than stored, so the IsProjectLoaded setter raises its change notice by hand.
	/// True only when a project is loaded and a plugin's namespace id equals the configurator id.
	/// </summary>
	public bool CanAddConfiguratorDevice => _isProjectLoaded
											&& _extensionPlugins.Any(item => item.NamespaceIdentifier == ConfiguratorExtension.ConfiguratorV2Nid);

	public bool IsWriteProjectToDevice
	{
		get => _isWriteProjectToDevice;
		set => SetProperty(ref _isWriteProjectToDevice, value);
	}

	public IRootDock Layout
	{
		get => _layout;
		set => SetProperty(ref _layout, value);
	}

	/// <summary>
	/// Window-level state bound by the view: title, connection status, device address, and the
	/// update, forced-variable, prepared-value and breakpoint indicators.
	/// </summary>
	public MainViewModel ViewModel { get; }

	/// <summary>
	/// Hooks the view uses to show modal dialogs. Show yields the second type argument: the wizard
	/// view model for ProjectCreationView and a bool? for MessageView.
	/// </summary>
	public ViewRegistrator<NewProjectPresenter, NewProjectViewModel> ProjectCreationView { get; }
	public ViewRegistrator<MessageData, bool?> MessageView { get; }
	public ViewRegistrator<ApplicationInfoPresenter, Unit> ApplicationInfoView { get; }
	public ViewRegistrator<OperationProgressPresenter, Unit> OperationProgressView { get; }
	public IAsyncRelayCommand CloseCommand { get; }
	public CloseViewRequest<bool> CloseViewCommand { get; }

	public UserControlRegistrator<YesNoNotificationPresenter> UpdatesNotifyMessage { get; }
	public UserControlRegistrator<Notification> NotifyMessage { get; }

	internal bool CodeGenerationInitialized
	{
		get => _codeGenerationInitialized;
		set => SetProperty(ref _codeGenerationInitialized, value);
	}

	internal bool CodeGenerationStarted
	{
		get => _codeGenerationStarted;
		set => SetProperty(ref _codeGenerationStarted, value);
	}

	public bool IsOnlineModeEnabled
	{
		get => _isOnlineModeEnabled == ProcessState.Enabled;
		set => SetProperty(ref _isOnlineModeEnabled, value ? ProcessState.Enabled : ProcessState.Disabled);
	}

	public bool IsProjectLoaded
	{
		get => _isProjectLoaded;
		set
		{
			SetProperty(ref _isProjectLoaded, value);
			// Needed because CanAddConfiguratorDevice has no backing field and would otherwise
			// never notify the view.
			OnPropertyChanged(nameof(CanAddConfiguratorDevice));
		}
	}

	public bool IsDebugSuspended
	{
		get => _isDebugSuspended;
		set => SetProperty(ref _isDebugSuspended, value);
	}

	/// <summary>
	/// Creates an instance with no services or agents; only the injected constructor below wires
	/// them.
	/// </summary>
	public MainPresenter()
	{
	}

	/// <summary>
	/// Chains to the agent constructor first, so _self, _syncAgent and every message handler exist
	/// before the layout and views are built. extensionPlugins may be null.
	/// </summary>
	public MainPresenter(
		DockFactory dockFactory,
		[InjectAgent(InjectingAgentType.CloseMainViewService)] IAgent closeMainViewService,
		IAgent<Exception> errorAgent,
		NewProjectPresenter newProjectPresenter,
		IMessageBus messageBus,
		[InjectAgent(InjectingAgentType.OutputPresenter)] IAgent outputPresenter,
		IAgent<LogMessage> logAgent,
		CustomDocumentDock documentDock,
		ICancellationAgent cancellationAgent,
		[InjectAgent(InjectingAgentType.ShowOpenFileDialogPresenter)]
		IAgent showOpenFileDialogPresenter,
		IOpenProjectOrchestratorFactory openProjectOrchestratorFactory,
		[InjectAgent(InjectingAgentType.ProjectTreePresenter)] IAgent projectTreePresenterAgent,
		IReturnAddress returnAddress,
		IAgent<SaveProject> saveProjectService,
		IAgent<BuildProject> buildProjectService,
		IAgent<WriteProjectToDevice> writeProjectToDeviceService,
		IAgent<IUpdatesAgentMessages> updatesAgent,
		IAgent<LoadApplicationInfo> loadApplicationInfoService,
		IRollbackComponentChangesService rollbackComponentChangesService,
		ICreateProjectOrchestratorFactory createProjectOrchestratorFactory,
		[InjectAgent(InjectingAgentType.UserScenarioCoordinator)]
		IMessageDispatcherWithConfirmation projectCoordinator,
		IDisconnectDeviceService disconnectDeviceService,
		IShowDebuggerLocationService showDebuggerActiveTabService,
		IRemoveAllBreakpointsServiceFactory removeAllBreakpointsServiceFactory,
		IEnumerable<ExtensionPluginCompositionRoot>? extensionPlugins = null)
		: this(errorAgent, logAgent)
	{
		_closeMainViewService = closeMainViewService;
		_newProjectPresenter = newProjectPresenter;
		_messageBus = messageBus;
		_outputPresenter = outputPresenter;
		_documentDock = documentDock;
		_cancellationAgent = cancellationAgent;
		_showOpenFileDialogPresenter = showOpenFileDialogPresenter;
		_openProjectOrchestratorFactory = openProjectOrchestratorFactory;
		_projectTreePresenterAgent = projectTreePresenterAgent;
		_returnAddress = returnAddress;
		_saveProjectService = saveProjectService;
		_buildProjectService = buildProjectService;
		_writeProjectToDeviceService = writeProjectToDeviceService;
		_rollbackComponentChangesService = rollbackComponentChangesService;
		_extensionPlugins = extensionPlugins?.ToFList() ?? FList<ExtensionPluginCompositionRoot>.Empty;
		_updatesAgent = updatesAgent;
		_loadApplicationInfoService = loadApplicationInfoService;
		_disconnectDeviceService = disconnectDeviceService;
		_createProjectOrchestratorFactory = createProjectOrchestratorFactory;
		_projectCoordinator = projectCoordinator;
		_showDebuggerActiveTabService = showDebuggerActiveTabService;
		_removeAllBreakpointsServiceFactory = removeAllBreakpointsServiceFactory;

		// Throwing on a null layout keeps Layout non-null for the view.
		_layout = dockFactory.CreateLayout() ?? throw new InvalidOperationException();
		ViewModel = new MainViewModel
		{
			Title = Resources.AppTitle,
			IsTitleBarVisible = !DetectLinuxPlatform()
		};
		ProjectCreationView = new ViewRegistrator<NewProjectPresenter, NewProjectViewModel>();
		ApplicationInfoView = new ViewRegistrator<ApplicationInfoPresenter, Unit>();
		OperationProgressView = new ViewRegistrator<OperationProgressPresenter, Unit>();
		MessageView = new ViewRegistrator<MessageData, bool?>();
		// The command receives the window's closing args; OnClosing decides whether the close is
		// deferred.
		CloseCommand = new AsyncRelayCommand<WindowClosingEventArgs?>(OnClosing);
		CloseViewCommand = new CloseViewRequest<bool>();
		UpdatesNotifyMessage = new UserControlRegistrator<YesNoNotificationPresenter>();
		NotifyMessage = new UserControlRegistrator<Notification>();

		dockFactory.InitLayout(_layout);

		// Lets OnDockFactoryDockableClosing veto closing a tab that has unsaved changes.
		dockFactory.DockableClosing += OnDockFactoryDockableClosing;
	}

	/// <summary>
	/// Cancels the first close request and hands the decision to the close service, together with a
	/// callback that sends ShutdownApplication. That handler sets _isClosing, so the second closing
	/// event it triggers passes through untouched. Null args also pass through.
	/// </summary>
	private Task OnClosing(WindowClosingEventArgs? e)
	{
		if (e == null || _isClosing)
		{
			return Task.CompletedTask;
		}

		e.Cancel = true;

		return _closeMainViewService.Send(new CloseApplication(
			_self,
			() => _self.Send(new ShutdownApplication(null))));
	}

	/// <summary>
	/// Requests the installed component list and logs it under one header, with one indented "name
	/// - version" line per item; an empty list logs nothing. Example: items A 1.0 and B 2.0 give
	/// the header followed by "   A - 1.0" and "   B - 2.0".
	/// </summary>
	internal void OnLoaded()
	{
		_loadApplicationInfoService.Send(
			new LoadApplicationInfo(
				items => Some()
					.Where(_ => !items.IsEmpty)
					.Map(_ =>
						string.Join(
							Environment.NewLine,
							items.Select(item => "   " + item.Name + " - " + item.Version)))
					.Tap(content => _logAgent.Send(
						new LogMessage(Resources.Log_SystemComponentList + ":" + Environment.NewLine + content)))));
	}

	internal void OnSwitchToDarkTheme()
	{
		Avalonia.Application.Current!.RequestedThemeVariant = ThemeVariant.Dark;
	}

	internal void OnSwitchToLightTheme()
	{
		Avalonia.Application.Current!.RequestedThemeVariant = ThemeVariant.Light;
	}

	/// <summary>
	/// Opens or focuses the configurator extension's supporting tab. This method and the next two
	/// differ only in the editor name placed in the URN.
	/// </summary>
	internal Task OnAddDeviceFromConfigurator()
	{
		return _documentDock.Send(
			new CustomDocumentDock.ActivateOrOpenSupportingTab(
				new Urn(
					ConfiguratorExtension.ConfiguratorV2Nid,
					"online_device_adding_editor.extension"),
				null));
	}

	internal Task OnAddDeviceViaServiceButton()
	{
		return _documentDock.Send(
			new CustomDocumentDock.ActivateOrOpenSupportingTab(
				new Urn(
					ConfiguratorExtension.ConfiguratorV2Nid,
					"service_button_device_adding_editor.extension"),
				null));
	}

	internal Task OnAddOfflineConfiguratorDevice()
	{
		return _documentDock.Send(
			new CustomDocumentDock.ActivateOrOpenSupportingTab(
				new Urn(
					ConfiguratorExtension.ConfiguratorV2Nid,
					"offline_device_adding_editor.extension"),
				null));
	}

	/// <summary>
	/// Finds the top-level window for the control, looks up Help.pdf beside the program through its
	/// storage provider, and launches it with the system handler. If no top-level window or no file
	/// is found, nothing is launched.
	/// </summary>
	internal Task OnOpenHelp(Control control)
	{
		var helpFileName = Path.Combine(AppContext.BaseDirectory, "Help.pdf");

		return TopLevel.GetTopLevel(control)
			.AsOption()
			.Map(topLevel =>
				topLevel.StorageProvider.TryGetFileFromPathAsync(helpFileName)
					.AsOption()
					.Tap(file => file.Using(
						f => topLevel.Launcher.LaunchFileAsync(f))));
	}

	/// <summary>
	/// Creates a fresh info presenter on each call and sends it the loaded component list before
	/// showing the dialog, so the view opens with its data already delivered.
	/// </summary>
	internal Task OnShowApplicationWindow()
	{
		return new ApplicationInfoPresenter(_errorAgent)
			.AsTask()
			.Then(appInfoPresenter => _loadApplicationInfoService.Send(
					new LoadApplicationInfo(
						items => appInfoPresenter.Send(
							new ApplicationInfoLoaded(items))))
				.Then(() => ApplicationInfoView.Show(appInfoPresenter)));
	}

	#region Панель инструментов

	#region Панель инструментов - Write / стрелка вниз

	/// <summary>
	/// Writing needs generated code to be initialized, no build running and no write in progress.
	/// </summary>
	[DependsOn(nameof(CodeGenerationInitialized))]
	[DependsOn(nameof(CodeGenerationStarted))]
	[DependsOn(nameof(IsWriteProjectToDevice))]
	public bool CanWriteToDevice(object? _) => CodeGenerationInitialized
											   && !CodeGenerationStarted
											   && !IsWriteProjectToDevice;

	/// <summary>
	/// Sets both flags before anything is sent, so the build, write and online buttons disable at
	/// once. The output pane is cleared before the write request goes out.
	/// </summary>
	public Task WriteToDevice()
	{
		return Some()
			.Tap(_ => CodeGenerationStarted = true)
			.Tap(_ => IsWriteProjectToDevice = true)
			.Tap(_ => _outputPresenter.Send(new OutputPresenter.Clear()))
			.Tap(_ => _writeProjectToDeviceService.Send(new WriteProjectToDevice()))
			.Ignore();
	}

	#endregion

	#region Панель инструментов - Connect / стрелка вниз

	[DependsOn(nameof(CanConnect))]
	public bool CanOnConnect(object? _) => _canConnect;

	public Task OnConnect()
	{
		return _projectTreePresenterAgent.Send(new ConnectToDevice());
	}

	/// <summary>
	/// Hands the current online state and this agent's address to the disconnect service.
	/// </summary>
	public Task OnDisconnect()
	{
		return _disconnectDeviceService.Disconnect(IsOnlineModeEnabled, _self);
	}
	#endregion

	#region Панель инструментов - Выполнение компиляции и записи (стоп-сигнал)

	/// <summary>
	/// Stop is available while either a build or a write is in progress.
	/// </summary>
	[DependsOn(nameof(CodeGenerationStarted))]
	[DependsOn(nameof(IsWriteProjectToDevice))]
	public bool CanStopBuilding(object? _) => CodeGenerationStarted || IsWriteProjectToDevice;

	/// <summary>
	/// Only signals cancellation; the flags are reset by the completion events, not here.
	/// </summary>
	public Task StopBuilding() => _cancellationAgent.Cancel();

	#endregion

	#region Панель инструментов - Выполнение компиляции и записи (кнопка)

	[DependsOn(nameof(CodeGenerationInitialized))]
	[DependsOn(nameof(CodeGenerationStarted))]
	[DependsOn(nameof(IsWriteProjectToDevice))]
	public bool CanStartBuilding(object? _) => CodeGenerationInitialized && !CodeGenerationStarted && !IsWriteProjectToDevice;

	/// <summary>
	/// Marks code generation as started, clears the output, then requests the build.
	/// CodeGenerationStarted stays true until ProjectBuildingCompletedEvent arrives, which blocks a
	/// second build.
	/// </summary>
	public Task StartBuilding()
	{
		return Task.CompletedTask
			.Then(() => { return CodeGenerationStarted = true; })
			.Then(() => _outputPresenter.Send(new OutputPresenter.Clear()))
			.Then(() => _buildProjectService.Send(new BuildProject()));
	}

	#endregion

	#region  Панель инструментов - Создание проекта (кнопка)

	/// <summary>
	/// Creating a project is blocked while online mode is on.
	/// </summary>
	[DependsOn(nameof(CanCreateNewProject))]
	[DependsOn(nameof(IsOnlineModeEnabled))]
	public bool CanOnCreateNewProject(object? _) => _canCreateNewProject && !IsOnlineModeEnabled;

	/// <summary>
	/// Shows the wizard and, when a view model comes back, marks code generation uninitialized even
	/// if the chain stops later. A target and a modification must both be selected to go on. The
	/// path is folder plus file name with the extension changed to the project extension: a name of
	/// "plc.txt" becomes "plc" followed by that extension. The coordinator then starts the create
	/// orchestrator.
	/// </summary>
	public Task OnCreateNewProject()
	{
		return ProjectCreationView.Show(_newProjectPresenter)
			.AsOption()
			.Tap(_ => CodeGenerationInitialized = false)
			.Bind(newProjectViewModel => newProjectViewModel.DeviceParametersPageViewModel.SelectedDeviceTarget.AsOption()
				.SelectMany(
					selectedTarget => newProjectViewModel.DeviceParametersPageViewModel.SelectedModification.AsOption(),
					(selectedTarget, modification) => new { selectedTarget, modification })
				.Select(
					t => new { t.selectedTarget, t.modification, authorName = newProjectViewModel.SettingsPageViewModel.AuthorName })
				.Select(
					t => new
					{
						t.selectedTarget,
						t.modification,
						t.authorName,
						projectPath =
						Path.ChangeExtension(
							Path.Combine(
								newProjectViewModel.SettingsPageViewModel.Path,
								newProjectViewModel.SettingsPageViewModel.FileName),
							PathExtensions.ProjectFileExtension)
					}))
			.Tap(tuple => _projectCoordinator.Forward(header =>
			{
				// The orchestrator gets _self as its reply address and the header the coordinator
				// supplies for this scenario.
				return _createProjectOrchestratorFactory.Create(
					new CreateProjectContext(
						tuple.projectPath,
						tuple.selectedTarget.TargetUniqueId,
						tuple.selectedTarget.TargetFileName,
						tuple.modification.Id,
						tuple.authorName,
						_self,
						header)).Start();
			}))
			.Ignore();
	}

	#endregion

	#region Панель инструментов - Параметры подключения к целевому устройству

	[DependsOn(nameof(CanEditConnectionSettings))]
	public bool CanOnEditConnectionSettings(object? _) => _canEditConnectionSettings;

	public Task OnEditConnectionSettings()
	{
		return _projectTreePresenterAgent.Send(new OpenDeviceConnectionSettings());
	}

	#endregion

	#region Панель инструментов - Открытие проекта

	/// <summary>
	/// Reads the ProcessState fields directly and gives the same result as CanOpenProject
	/// &amp;&amp; !IsOnlineModeEnabled.
	/// </summary>
	[DependsOn(nameof(CanOpenProject))]
	[DependsOn(nameof(IsOnlineModeEnabled))]
	public bool CanOnOpenProject(object? _) =>
		_canOpenProject == ProcessState.Enabled && _isOnlineModeEnabled == ProcessState.Disabled;
	/// <summary>
	/// A null window, or a window without a storage provider, becomes an InvalidOperationException
	/// sent to the error agent. Otherwise the dialog presenter gets the provider, this presenter as
	/// an IAgent&lt;ProjectFileSelected&gt; target, and a filter for files with the project
	/// extension.
	/// </summary>
	public Task OnOpenProject(Window view)
	{
		return view
			.AsOption()
			.ToResult(() => new InvalidOperationException())
			.SelectMany(
				v => v.StorageProvider.AsOption().ToResult(() => new InvalidOperationException()),
				(v, provider) => provider)
			.Tap(
				provider =>
					_showOpenFileDialogPresenter.Send(
						new ShowOpenFileView(
							provider,
							this,
							new FilePickerFileType(Resources.AltaProjectFileExtensionDescription)
							{
								Patterns = new[] { "*" + PathExtensions.ProjectFileExtension }
							})))
			.MatchError(_errorAgent.Send);
	}


	#endregion

	#region Панель инструментов - Сохранение проекта

	[DependsOn(nameof(CanSaveProject))]
	public bool CanOnSaveProject(object? _) => _canSaveProject;

	public Task OnSaveProject()
	{
		return _saveProjectService.Send(new SaveProject());
	}

	#endregion

	#region Панель инструментов - Онлайн режим.

	/// <summary>
	/// Same condition as CanOnEnableOnlineMode: online mode must be allowed by the device state and
	/// no write may be in progress.
	/// </summary>
	[DependsOn(nameof(CanEnableOnlineMode))]
	[DependsOn(nameof(IsWriteProjectToDevice))]
	public bool CanOnSwitchOnlineMode(object? _) => CanEnableOnlineMode && !IsWriteProjectToDevice;

	/// <summary>
	/// When offline, this only sends the enable command, and IsOnlineModeEnabled stays false until
	/// an EnableOnlineMode message arrives. When online, it runs the confirmed disable flow.
	/// </summary>
	public Task OnSwitchOnlineMode()
	{
		if (!IsOnlineModeEnabled)
		{
			return _messageBus.Send(new EnableOnlineModeCommand());
		}

		return DisableOnlineMode();
	}

	public Task OnShowUpdates()
	{
		return _updatesAgent.Send(new CheckUpdates(_self));
	}

	public Task UnforceAllVariables()
	{
		return _messageBus.Send(new UnforceAllVariablesCommand());
	}

	/// <summary>
	/// Runs inside the coordinator. The write command carries a one-shot reply channel whose
	/// handler completes the coordinator's header whatever the result, so the coordinated scenario
	/// ends once the reply arrives.
	/// </summary>
	public Task OnWriteAllPreparedValues()
	{
		return _projectCoordinator.Forward(
			header =>
				_messageBus.Send(
					new WriteAllPreparedValuesCommand(
						_returnAddress.CreateHeader<WriteAllPreparedValuesResult>(
							_returnAddress.CreateSingleMessageChannel<WriteAllPreparedValuesResult>(_ =>
								Task.CompletedTask.Then(header.Complete))))));

	}

	/// <summary>
	/// On success, the project tree marks its tasks as executing and the suspended flag clears; a
	/// failed step leaves the suspended state unchanged. Step over, step out and continue below
	/// follow the same pattern.
	/// </summary>
	public Task OnExecuteStepInto()
	{
		return _messageBus.Send(
			new StepIntoCommand(
				_returnAddress.CreateHeader<StepIntoResult>(
					_returnAddress.CreateSingleMessageChannel<StepIntoResult>(result =>
					{
						if (!result.IsFailure)
						{
							return _projectTreePresenterAgent.Send(new MarkTasksAsExecuting())
								.Then(() => IsDebugSuspended = false);
						}
						return Task.CompletedTask;
					}))));
	}

	public Task OnExecuteStepOver()
	{
		return _messageBus.Send(
			new StepOverCommand(
				_returnAddress.CreateHeader<StepOverResult>(
					_returnAddress.CreateSingleMessageChannel<StepOverResult>(result =>
					{
						if (!result.IsFailure)
						{
							return _projectTreePresenterAgent.Send(new MarkTasksAsExecuting())
								.Then(() => IsDebugSuspended = false);
						}
						return Task.CompletedTask;
					}))));
	}

	public Task OnExecuteStepOut()
	{
		return _messageBus.Send(
			new StepOutCommand(
				_returnAddress.CreateHeader<StepOutResult>(
					_returnAddress.CreateSingleMessageChannel<StepOutResult>(result =>
					{
						if (!result.IsFailure)
						{
							return _projectTreePresenterAgent.Send(new MarkTasksAsExecuting())
								.Then(() => IsDebugSuspended = false);
						}
						return Task.CompletedTask;
					}))));
	}

	public Task OnContinueExecuting()
	{
		return _messageBus.Send(
			new ContinueExecutingCommand(
				_returnAddress.CreateHeader<ContinueExecutingResult>(
					_returnAddress.CreateSingleMessageChannel<ContinueExecutingResult>(result =>
					{
						if (!result.IsFailure)
						{
							return _projectTreePresenterAgent.Send(new MarkTasksAsExecuting())
								.Then(() => IsDebugSuspended = false);
						}
						return Task.CompletedTask;
					}))));
	}

	public Task OnShowActiveDebuggerTab()
	{
		return _showDebuggerActiveTabService.Show();
	}

	public Task OnRemoveAllBreakpoints()
	{
		return _removeAllBreakpointsServiceFactory.Create().Start();
	}

	[DependsOn(nameof(CanEnableOnlineMode))]
	[DependsOn(nameof(IsWriteProjectToDevice))]
	public bool CanOnEnableOnlineMode(object? _) => CanEnableOnlineMode && !IsWriteProjectToDevice;

	/// <summary>
	/// Sends the disable command with a one-shot reply. Only the success branch tells the project
	/// tree to leave online mode and then resets the view-model flags; the failure branch does
	/// nothing, so the presenter stays online.
	/// </summary>
	private Task DisableOnlineMode()
	{
		return _messageBus.Send(
			new DisableOnlineModeCommand(
				_returnAddress.CreateHeader<DisableOnlineModeResult>(
					_returnAddress.CreateSingleMessageChannel<DisableOnlineModeResult>(r => r.Handle(
						() => _projectTreePresenterAgent.Send(new Application.Messages.ProjectTree.DisableOnlineMode())
							.Then(DisableOnlineModeOnViewModel),
						() => Task.CompletedTask)))));
	}

	/// <summary>
	/// Clears every online-only indicator together, so the forced-variable, prepared-value and
	/// debug buttons do not linger after leaving online mode.
	/// </summary>
	private void DisableOnlineModeOnViewModel()
	{
		IsOnlineModeEnabled = false;
		ViewModel.IsForcedVariablesExist = false;
		ViewModel.IsPreparedValuesExist = false;
		IsDebugSuspended = false;
	}

	#endregion
	#endregion // Панель инструментов

	#region Helpers

	private static bool DetectLinuxPlatform()
	{
		return RuntimeInformation.IsOSPlatform(OSPlatform.Linux);
	}

	/// <summary>
	/// A tab with unsaved changes is kept open by setting Canceled. The save prompt is posted
	/// rather than awaited because this event handler is synchronous; the ShowSaveChangesView
	/// handler closes the tab later if the user's answer allows.
	/// </summary>
	private void OnDockFactoryDockableClosing(object? s, DockableClosingArgs e)
	{
		Some()
			.Where(_ => e.Tab.IsModified())
			.Tap(_ => _syncAgent.Post(
				new ShowSaveChangesView(e.Tab.UniqueId, e.Tab.DocumentUrn)))
			.Tap(_ => e.Canceled = true)
			.Ignore();
	}

	#endregion

	#region Реализация IAgent

	/// <summary>
	/// Starts the agent on a scheduler taken from the current synchronization context, so this
	/// constructor must run on the UI thread, and every handler then runs there. Handler errors go
	/// to the error agent.
	/// </summary>
	public MainPresenter(
		IAgent<Exception> errorAgent,
		IAgent<LogMessage> logAgent)
	{
		var registrator = new MessageRegistrator(Name);
		_self = Agent.Start(
			Name,
			registrator.Handle,
			errorAgent.Send,
			null,
			TaskScheduler.FromCurrentSynchronizationContext());
		// The sync agent forwards posted messages into _self, so Send and Post share one queue.
		_syncAgent = Agent.StartSync(Name, _self.Send);
		_errorAgent = errorAgent;
		_logAgent = logAgent;

		// Each registration routes one message type to the Handle overload with that parameter
		// type. The two DisableOnlineMode types are distinct and reach different overloads.
		registrator.RegisterHandler<UpdateTitle>(Handle);
		registrator.RegisterHandler<LoadTarget>(Handle);
		registrator.RegisterHandler<Messages.UpdateDeviceViewModel>(Handle);
		registrator.RegisterHandler<CodeGenerationInitialized>(Handle);
		registrator.RegisterHandler<ProjectBuildingCompletedEvent>(Handle);
		registrator.RegisterHandler<ProjectToDeviceWritingCompletedEvent>(Handle);
		registrator.RegisterHandler<CloseAllDocuments>(Handle);
		registrator.RegisterHandler<ShowMessageViewCommand>(Handle);
		registrator.RegisterHandler<UpdateSaveProjectButton>(Handle);
		registrator.RegisterHandler<ShowSaveChangesView>(Handle);
		registrator.RegisterHandler<ShowMessageView<ProjectPreviousSavingHeader>>(Handle);
		registrator.RegisterHandler<ProjectFileSelected>(Handle);
		registrator.RegisterHandler<ClosingCancelled>(Handle);
		registrator.RegisterHandler<EnableOnlineMode>(Handle);
		registrator.RegisterHandler<ShutdownApplication>(Handle);
		registrator.RegisterHandler<CheckForUpdates>(Handle);
		registrator.RegisterHandler<UpdatesDiscovered>(Handle);
		registrator.RegisterHandler<ShowNotificationCommand>(Handle);
		registrator.RegisterHandler<AllVariablesUnforcedEvent>(Handle);
		registrator.RegisterHandler<ForcedVariablesDiscovered>(Handle);
		registrator.RegisterHandler<AllPreparedValuesWrittenEvent>(Handle);
		registrator.RegisterHandler<VariablePreparedValueDiscoveredEvent>(Handle);
		registrator.RegisterHandler<ResetProject>(Handle);
		registrator.RegisterHandler<ProjectCreationEnded>(Handle);
		registrator.RegisterHandler<ProjectCreationFailed>(Handle);
		registrator.RegisterHandler<BrariTix.Infrastructure.Adapters.Messages.DisableOnlineMode>(Handle);
		registrator.RegisterHandler<Application.Messages.MainPresenter.DisableOnlineMode>(Handle);
		registrator.RegisterHandler<BreakConnectionStartedEvent>(Handle);
		registrator.RegisterHandler<EnableDebugActions>(Handle);
		registrator.RegisterHandler<BreakpointsPolledEvent>(Handle);
		registrator.RegisterHandler<ShowOperationProgressWindowCommand>(Handle);
		registrator.RegisterHandler<CloseOperationProgressWindowCommand>(Handle);
		registrator.RegisterHandler<ProjectCreationCancelled>(Handle);
	}

	/// <summary>
	/// Requires a classic desktop lifetime and throws otherwise. It sets _isClosing so OnClosing
	/// stops intercepting, starts shutdown, and then runs the optional completion callback from the
	/// message.
	/// </summary>
	private Task Handle(ShutdownApplication c)
	{
		return (Avalonia.Application.Current!.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime)
			.AsOption()
			.ThrowIfNone<InvalidOperationException>()
			.Tap(_ => _isClosing = true)
			.Tap(ShutDown)
			.Bind(_ => c.OnCompleted)
			.Tap(func => func())
			.Ignore();
	}

	/// <summary>
	/// Races the shutdown against a 2000 ms delay; if the delay finishes first, the process exits
	/// with code 0.
	/// </summary>
	private static async Task ShutDown(IClassicDesktopStyleApplicationLifetime lifetime)
	{
		var task = Task.CompletedTask
			.Then(() => lifetime.Shutdown());

		var delayTask = Task.Delay(2000);

		var completedTask = await Task.WhenAny(task, delayTask);

		if (completedTask == delayTask)
		{
			Environment.Exit(0);
		}
	}

	/// <summary>
	/// Shows a yes/no notice for 12 seconds whose Yes runs the optional callback carried by the
	/// message. The view model is marked as having updates whether or not the user answers.
	/// </summary>
	private void Handle(UpdatesDiscovered msg)
	{
		Some()
			.Tap(_ => UpdatesNotifyMessage.Show(
				new YesNoNotificationPresenter(() =>
					msg.OnYes.Tap(func => func()),
					NotificationType.Success,
					TimeSpan.FromSeconds(12))
				{
					ViewModel = { Title = msg.Title, Message = msg.Text }
				}))
			.Tap(_ => ViewModel.HasUpdates = true)
			.Ignore();
	}

	private void Handle(CheckForUpdates c)
	{
		_updatesAgent.Send(new CheckUpdates(_self));
	}

	private Task Handle(LoadTarget c)
	{
		return _messageBus.Send(new LoadTargetsCommand());
	}

	/// <summary>
	/// Disables opening before the orchestrator starts, so a second open cannot begin while one is
	/// running. The field is set directly, so the change notice is raised by hand. Opening is
	/// enabled again by ProjectCreationEnded, ProjectCreationFailed or ProjectCreationCancelled.
	/// </summary>
	private Task Handle(ProjectFileSelected ev)
	{
		return Task.CompletedTask
			.Then(() =>
				_canOpenProject = ProcessState.Disabled)
			.Then(() => OnPropertyChanged(nameof(CanOpenProject)))
			.Then(() => _projectCoordinator.Forward(
				header => _openProjectOrchestratorFactory.Create(
						new OpenProjectContext(
							ev.FileName,
							_self,
							header))
					.Start()));
	}

	/// <summary>
	/// Awaits the dock closing its documents before turning save off.
	/// </summary>
	private async Task Handle(CloseAllDocuments c)
	{
		await _documentDock.Send(c);
		CanSaveProject = false;
	}

	private void Handle(UpdateSaveProjectButton c)
	{
		CanSaveProject = c.Enabled;
	}

	private void Handle(ProjectToDeviceWritingCompletedEvent ev)
	{
		IsWriteProjectToDevice = false;
	}

	/// <summary>
	/// The disconnect task is not awaited, so this handler returns before the disconnect finishes.
	/// </summary>
	private void Handle(BreakConnectionStartedEvent ev)
	{
		_disconnectDeviceService.Disconnect(IsOnlineModeEnabled, _self);
	}

	private void Handle(ProjectBuildingCompletedEvent ev)
	{
		CodeGenerationStarted = false;
	}

	private void Handle(CodeGenerationInitialized c)
	{
		CodeGenerationInitialized = true;
	}

	/// <summary>
	/// Online mode becomes available only when the device is connected and reports the application
	/// running; a connected device with a stopped application gives false.
	/// </summary>
	private void Handle(Messages.UpdateDeviceViewModel c)
	{
		ViewModel.ConnectionStatus = c.ConnectionStatus;
		ViewModel.DeviceIpAddress = c.DeviceIpAddress;
		CanEnableOnlineMode = ViewModel.ConnectionStatus == ConnectionStatus.Connected &&
							  c.IsApplicationOnDeviceRunning;
	}

	/// <summary>
	/// Ignored when already offline; otherwise runs the same confirmed disable flow as the toolbar.
	/// </summary>
	private Task Handle(BrariTix.Infrastructure.Adapters.Messages.DisableOnlineMode c)
	{
		return Some()
			.Where(_ => IsOnlineModeEnabled)
			.Tap(_ => DisableOnlineMode())
			.Ignore();
	}

	/// <summary>
	/// Clears the online flag at once without asking the device, then tells the project tree and
	/// resets the remaining indicators after it answers.
	/// </summary>
	private void Handle(Application.Messages.MainPresenter.DisableOnlineMode c)
	{
		Some(IsOnlineModeEnabled = false)
			.Tap(_ => _projectTreePresenterAgent.Send(new Application.Messages.ProjectTree.DisableOnlineMode())
				.Then(DisableOnlineModeOnViewModel));
	}

	/// <summary>
	/// Example: title "Line1" with unsaved changes gives AppTitle + " - Line1*". A blank or
	/// whitespace title uses the built-in fallback name.
	/// </summary>
	private void Handle(UpdateTitle c)
	{
		ViewModel.Title = Resources.AppTitle + " - " +
											  (string.IsNullOrWhiteSpace(c.Title) ? "Без имени" : c.Title) +
											  (c.IsModified ? "*" : string.Empty);
	}

	/// <summary>
	/// Shows a Yes/No box and replies to the sender with the original header and the nullable
	/// result, so the sender can match the reply to its request.
	/// </summary>
	private Task Handle(ShowMessageView<ProjectPreviousSavingHeader> c)
	{
		return MessageView
			.Show(
				new MessageData(
					c.Message,
					Application.Messages.MessageBoxButtons.YesNo,
					Application.Messages.MessageBoxImages.None,
					null))
			.Then(result => c.Sender.Send(new ShowMessageViewResult<ProjectPreviousSavingHeader>(c.Header, result, _self)));
	}

	/// <summary>
	/// Yes saves through one of two bridges chosen by the document URN: a non-empty namespace id
	/// goes to the extensions bridge, otherwise the plugins bridge is used. No rolls back the
	/// component's changes and then closes the tab. Any other result does nothing, and the tab
	/// stays open.
	/// </summary>
	private async Task Handle(ShowSaveChangesView c)
	{
		var result = await MessageView.Show(
			new MessageData(
		        Resources.SaveChangesMessageBoxMessage,
				Application.Messages.MessageBoxButtons.YesNo,
				Application.Messages.MessageBoxImages.None,
				null));

		await result
			.Switch()
			.Case(true, () =>
				Some(
						(Func<bool, Task>)(isFailure =>
						{
							if (isFailure)
							{
								return Task.CompletedTask;
							}

							return _documentDock.Send(
								new CustomDocumentDock.CloseDocument(c.DocumentId.ToString(), false));
						}))
					.Tap(handleResult => Some(c.DocumentUrn.NamespaceIdentifier)
						.Where(nid => !nid.IsEmpty)
						.Match(
							nid => _messageBus.Send(new ExtensionsBridge.Messages.Commands.SaveComponentCommand(
								_returnAddress.CreateSingleMessageChannel<ExtensionsBridge.Messages.CommandResults.SaveComponentResult>(
									r => handleResult(r.IsFailure)), nid, c.DocumentId)),
							() => _messageBus.Send(
								new PluginsBridge.Messages.Commands.SaveComponentCommand(
									c.DocumentId,
									c.DocumentUrn,
									_returnAddress.CreateHeader<PluginsBridge.Messages.CommandResults.SaveComponentResult>(
										_returnAddress.CreateSingleMessageChannel<PluginsBridge.Messages.CommandResults.SaveComponentResult>(r =>
											handleResult(r.IsFailure)))))))
					.Ignore())
			.Case(false, () => _rollbackComponentChangesService.RollbackComponentChanges(
				c.DocumentId,
				c.DocumentUrn,
				() => _documentDock.Send(
					new CustomDocumentDock.CloseDocument(c.DocumentId.ToString(), true))))
			.OrDefault(Task.CompletedTask);
	}

	/// <summary>
	/// Warning and error icons both map to the warning image; any other icon shows none. No buttons
	/// are requested.
	/// </summary>
	private Task Handle(ShowMessageViewCommand c)
	{
		return MessageView
			.Show(
				new MessageData(
					c.Message,
					Application.Messages.MessageBoxButtons.None,
					c.Icon is MessageIcon.Warning or MessageIcon.Error ? Application.Messages.MessageBoxImages.Warning : Application.Messages.MessageBoxImages.None,
					c.Header));
	}

	private void Handle(ClosingCancelled c)
	{
		_isClosing = false;
	}

	private void Handle(EnableOnlineMode c)
	{
		IsOnlineModeEnabled = true;
	}

	private void Handle(AllVariablesUnforcedEvent ev)
	{
		ViewModel.IsForcedVariablesExist = false;
	}

	private void Handle(ForcedVariablesDiscovered c)
	{
		ViewModel.IsForcedVariablesExist = true;
	}

	private void Handle(AllPreparedValuesWrittenEvent ev)
	{
		ViewModel.IsPreparedValuesExist = false;
	}

	private void Handle(VariablePreparedValueDiscoveredEvent ev)
	{
		ViewModel.IsPreparedValuesExist = true;
	}

	private void Handle(ShowNotificationCommand c)
	{
		NotifyMessage.Show(new Notification(c.Header, c.Message, NotificationType.Error));
	}

	/// <summary>
	/// Clears the project-dependent flags and the connection status before calling the reset
	/// callback. Creating a project stays disabled until one of the ProjectCreation handlers
	/// enables it again.
	/// </summary>
	private Task Handle(ResetProject c)
	{
		return Some()
			.Tap(_ => CodeGenerationInitialized = false)
			.Tap(_ => CanSaveProject = false)
			.Tap(_ => CanEnableOnlineMode = false)
			.Tap(_ => CanConnect = false)
			.Tap(_ => CanEditConnectionSettings = false)
			.Tap(_ => CanCreateNewProject = false)
			.Tap(_ => IsProjectLoaded = false)
			.Tap(_ => ViewModel.ConnectionStatus = ConnectionStatus.Disconnected)
			.Tap(_ => c.OnReset());
	}

	/// <summary>
	/// The project is ready: save, connect, connection settings, open and new are enabled, and the
	/// project is marked loaded.
	/// </summary>
	private void Handle(ProjectCreationEnded c)
	{
		Some()
			.Tap(_ => CanSaveProject = true)
			.Tap(_ => CanConnect = true)
			.Tap(_ => CanEditConnectionSettings = true)
			.Tap(_ => CanOpenProject = true)
			.Tap(_ => CanCreateNewProject = true)
			.Tap(_ => IsProjectLoaded = true);
	}

	/// <summary>
	/// Re-enables open and new so the user can try again, while the project-specific buttons stay
	/// off.
	/// </summary>
	private void Handle(ProjectCreationFailed c)
	{
		Some()
			.Tap(_ => CanSaveProject = false)
			.Tap(_ => CanConnect = false)
			.Tap(_ => CanEditConnectionSettings = false)
			.Tap(_ => CanOpenProject = true)
			.Tap(_ => CanCreateNewProject = true)
			.Tap(_ => IsProjectLoaded = false);
	}

	/// <summary>
	/// Opening is always re-enabled; code generation is re-enabled only when a project is already
	/// loaded.
	/// </summary>
	private void Handle(ProjectCreationCancelled c)
	{
		Some()
			.Tap(_ => CanOpenProject = true)
			.Where(_ => _isProjectLoaded) // Означает, что процесс создания проекта прервали на этапе создания задач в дереве, тогда кнопка Сгенерировать должна быть включена
			.Tap(_ => CodeGenerationInitialized = true);
	}

	private void Handle(EnableDebugActions c)
	{
		IsDebugSuspended = true;
	}

	/// <summary>
	/// Example: ContainsBoth sets all three flags; OnlyDisabled sets the exists and disabled flags
	/// but not enabled; NotExist clears all three.
	/// </summary>
	private void Handle(BreakpointsPolledEvent ev)
	{
		Some()
			.Tap(_ => ViewModel.IsBreakpointsExist = ev.State != BreakpointsState.NotExist)
			.Tap(_ => ViewModel.IsDisabledBreakpointsExist = ev.State is BreakpointsState.ContainsBoth or BreakpointsState.OnlyDisabled)
			.Tap(_ => ViewModel.IsEnabledBreakpointsExist = ev.State is BreakpointsState.OnlyEnabled or BreakpointsState.ContainsBoth);
	}

	/// <summary>
	/// Replaces any tracked progress window with a new one for the given operation id and shows it.
	/// </summary>
	private void Handle(ShowOperationProgressWindowCommand command)
	{
		_operationProgressPresenter = new OperationProgressPresenter(command.OperationId, command.Message);

		_operationProgressPresenter
			.Tap(presenter => OperationProgressView.Show(presenter));
	}

	/// <summary>
	/// Closes the window only when the operation ids match, so a close for an older operation
	/// leaves the current window open, and then forgets the presenter.
	/// </summary>
	private void Handle(CloseOperationProgressWindowCommand command)
	{
		_operationProgressPresenter
			.Where(presenter => presenter.ViewModel.OperationId == command.OperationId)
			.Tap(presenter => presenter.CloseViewCommand.Execute(Unit.Default))
			.Tap(_ => _operationProgressPresenter = None);
	}

	public Task Send(object message)
	{
		return _self.Send(message);
	}

	public void Post(object message)
	{
		_syncAgent.Post(message);
	}

	/// <summary>
	/// Returns a handle over Waiting, which stops the sync agent first and then the main agent.
	/// </summary>
	public StopWaiting Stop()
	{
		return new StopWaiting(Waiting());
	}

	public string Name => Agent.NameFromType<MainPresenter>();

	/// <summary>
	/// Lets this presenter be handed to code that expects an IAgent&lt;ProjectFileSelected&gt;, as
	/// in OnOpenProject; the message goes to the same queue as every other Send.
	/// </summary>
	public Task Send(ProjectFileSelected message)
	{
		return _self.Send(message);
	}

	private async Task Waiting()
	{
		await _syncAgent.Stop().CompletionTask;
		await _self.Stop().CompletionTask;
	}

	#endregion
}
