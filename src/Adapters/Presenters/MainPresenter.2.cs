/*
 * Presenter for the main window that turns menu and toolbar actions into messages for injected
 * services, the message bus and other agents, and handles their replies and events on the UI
 * thread. Incoming messages go through an agent whose dispatcher routes each message type to one
 * private Handle overload. Those handlers change bindable flags and the main view model, and the
 * command predicates are re-queried from those flags. The constructor that takes only the error
 * agent always runs first, so the agents and handlers exist before the injected services are
 * stored. Closing the window, or closing a modified tab, is cancelled first and finished later
 * through message round trips.
 */
using Application;
using Application.Messages;
using Application.Messages.Headers;
using Application.Messages.MainPresenter;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Controls.Notifications;
using Avalonia.Metadata;
using Avalonia.Platform.Storage;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using DeviceCommunication.Messages.Commands.OnlineMode;
using DeviceCommunication.Messages.Commands;
using DeviceCommunication.Messages.Events.OnlineMode;
using Dock.Model.Controls;
using EditorModule.MessageSystem;
using FunctionalProgramming;
using MessageBus;
using BrariTix.Messages.Commands;
using BrariTix.Infrastructure.Adapters.Messages;
using BrariTix.Infrastructure.Adapters.Messages.ProjectTree;
using BrariTix.Infrastructure.Adapters.Messages.Targets;
using BrariTix.Infrastructure.Adapters.ViewModels;
using BrariTix.Infrastructure.Details;
using BrariTix.Infrastructure.Properties;
using PluginsBridge.Messages.CommandResults;
using PluginsBridge.Messages.Commands;
using ProjectTree.Messages.Commands;
using ProjectTree.Messages.Events;
using UniformResourceName;
using System.Collections.Generic;

#pragma warning disable CS0105

using MsBox.Avalonia;
using AgentModel;
using AgentModel.Contract;
using AgentModel.Implementations;
using System;
using System.IO;
using System.Threading.Tasks;

#pragma warning restore CS0105
namespace BrariTix.Infrastructure.Adapters.Presenters
{
    /// <summary>
    /// Acts as an agent to its peers by forwarding Send to an asynchronous inner agent and Post to
    /// a synchronous one that feeds the same queue.
    /// </summary>
    public class MainPresenter : ObservableObject, IAgent, ISyncAgent
    {
        private readonly IAgent _closeMainViewService;
        private readonly IAgent _createProjectService;
        private readonly NewProjectPresenter _newProjectPresenter;
        private readonly ICancellationAgent _cancellationAgent;
        private readonly IAgent _showOpenFileDialogPresenter;
        private readonly IAgent<OpenProject> _openProjectService;
        private readonly IAgent _projectTreePresenterAgent;
        private readonly IMessageBus _messageBus;
        /// <summary>
        /// Not readonly because the Layout property setter can replace it.
        /// </summary>
        private IRootDock _layout;
        private readonly IAgent _outputPresenter;
        private readonly CustomDocumentDock _documentDock;
        private bool _codeGenerationInitialized;
        private bool _codeGenerationStarted;
        private bool _isWriteProjectToDevice;
        private bool _canSaveProject;
        /// <summary>
        /// Builds reply headers and one-shot reply channels, used when a tab's save result has to
        /// come back here.
        /// </summary>
        private readonly IReturnAddress _returnAddress;
        private readonly IAgent<SaveProject> _saveProjectService;
        private readonly FList<ExtensionPluginCompositionRoot> _extensionPlugins;
        private readonly IAgent<Application.Messages.BuildProject> _buildProjectService;
        private readonly IAgent<Application.Messages.WriteProjectToDevice> _writeProjectToDeviceService;
        private readonly IAgent<IUpdatesAgentMessages> _updatesAgent;
        private bool _canEnableOnlineMode;
        private bool _canConnect;
        private bool _canEditConnectionSettings;
        private bool _isOnlineModeEnabled;
        /// <summary>
        /// Set just before the application shuts down so the closing event raised by that shutdown
        /// is not cancelled again; cleared when closing is cancelled.
        /// </summary>
        private bool _isClosing;

        /// <summary>
        /// Processes every incoming message on the synchronization context captured at
        /// construction.
        /// </summary>
        private readonly IAgent _self;
        /// <summary>
        /// Accepts fire-and-forget posts and forwards each one to the asynchronous agent.
        /// </summary>
        private readonly ISyncAgent _syncAgent;

        /// <summary>
        /// Creates no agents, so every field keeps its default value.
        /// </summary>
        public MainPresenter() { }
        /// <summary>
        /// Chains to the error-agent constructor first, which starts the agents and registers the
        /// handlers, and then stores the injected collaborators.
        /// </summary>
        public MainPresenter(
            DockFactory dockFactory,
            [InjectAgent(InjectingAgentType.CloseMainViewService)] IAgent closeMainViewService,
            [InjectAgent(InjectingAgentType.CreateProjectService)] IAgent createProjectService,
            IAgent<Exception> errorAgent,
            NewProjectPresenter newProjectPresenter,
            IMessageBus messageBus,
            [InjectAgent(InjectingAgentType.OutputPresenter)] IAgent outputPresenter,
            CustomDocumentDock documentDock,
            ICancellationAgent cancellationAgent,
            [InjectAgent(InjectingAgentType.ShowOpenFileDialogPresenter)] IAgent showOpenFileDialogPresenter,
            IAgent<OpenProject> openProjectService,
            [InjectAgent(InjectingAgentType.ProjectTreePresenter)] IAgent projectTreePresenterAgent,
            IReturnAddress returnAddress,
            IAgent<SaveProject> saveProjectService,
            IAgent<Application.Messages.BuildProject> buildProjectService,
            IAgent<Application.Messages.WriteProjectToDevice> writeProjectToDeviceService,
            IAgent<IUpdatesAgentMessages> updatesAgent,
            IEnumerable<ExtensionPluginCompositionRoot>? extensionPlugins = null) : this(errorAgent)
        {
            _closeMainViewService = closeMainViewService;
            _createProjectService = createProjectService;
            _newProjectPresenter = newProjectPresenter;
            _messageBus = messageBus;
            _outputPresenter = outputPresenter;
            _documentDock = documentDock;
            _cancellationAgent = cancellationAgent;
            _showOpenFileDialogPresenter = showOpenFileDialogPresenter;
            _openProjectService = openProjectService;
            _projectTreePresenterAgent = projectTreePresenterAgent;
            _returnAddress = returnAddress;
            _saveProjectService = saveProjectService;
            _buildProjectService = buildProjectService;
            _writeProjectToDeviceService = writeProjectToDeviceService;
            // A missing plugin list becomes an empty list, so CanOnAddDeviceFromConfigurator
            // returns false.
            _extensionPlugins = extensionPlugins?.ToFList() ?? FList.Empty;
            _updatesAgent = updatesAgent;

            // A factory that returns no layout stops construction with an exception.
            _layout = dockFactory.CreateLayout() ?? throw new InvalidOperationException();
            // On Linux the custom title bar is hidden.
            ViewModel = new MainViewModel
            {
                Title = Resources.AppTitle,
                IsTitleBarVisible = !DetectLinuxPlatform()
            };

            ProjectCreationView = new ViewRegistrator<NewProjectPresenter, ViewModels.NewProject.NewProjectViewModel>();
            MessageView = new ViewRegistrator<MessageData, bool?>();

            CloseCommand = new AsyncRelayCommand<WindowClosingEventArgs>(OnClosing);
            CloseViewCommand = new CloseViewRequest<bool>();

            UpdatesNotifyMessage = new UserControlRegistrator<YesNoNotificationPresenter>();
            NotifyMessage = new UserControlRegistrator<Notification>();

            // The layout is initialised before the closing handler is attached, so tabs added
            // during initialisation raise no save prompt.
            dockFactory.InitLayout(_layout);
            dockFactory.DockableClosing += OnDockFactoryOnDockableClosing;
        }

        /// <summary>
        /// The first close request is cancelled and handed to the close service. Its callback sends
        /// ShutdownApplication, which sets _isClosing, so the close raised by the real shutdown
        /// passes the check below. Null event arguments are ignored.
        /// </summary>
        private Task OnClosing(WindowClosingEventArgs? e)
        {
            if (e == null || _isClosing)
            {
                return Task.CompletedTask;
            }

            e.Cancel = true;

            return _closeMainViewService.Send(new CloseApplication(_self,
                () => _self.Send(new ShutdownApplication(null))));
        }

        /// <summary>
        /// Switches the whole application to the dark theme variant.
        /// </summary>
        internal void OnSwitchToDarkTheme()
        {
            Avalonia.Application.Current.RequestedThemeVariant = Avalonia.Styling.ThemeVariant.Dark;
        }

        internal void OnSwitchToLightTheme()
        {
            Avalonia.Application.Current.RequestedThemeVariant = Avalonia.Styling.ThemeVariant.Light;
        }

        /// <summary>
        /// Opens the configurator's device-adding tab, or activates it if it is already open, by
        /// its URN.
        /// </summary>
        internal Task OnAddDeviceFromConfigurator()
        {
            return _documentDock.Send(new CustomDocumentDock.ActivateOrOpenServiceTab(
                new Urn(App.ConfiguratorV2Nid, "device_adding_editor.extension"), null));
        }

        /// <summary>
        /// Enabled only when a loaded extension plugin has the configurator's namespace identifier.
        /// </summary>
        internal bool CanOnAddDeviceFromConfigurator(object? a)
        {
            return _extensionPlugins.Any(item => item.NamespaceIdentifier == App.ConfiguratorV2Nid);
        }

        /// <summary>
        /// Finds the control's top level, asks its storage provider for "Help.pdf" and opens that
        /// file with the top level's launcher.
        /// </summary>
        internal Task OnOpenHelp(Control control)
        {
            return TopLevel.GetTopLevel(control)
                .AsOption()
                .Map(topLevel => topLevel
                    .StorageProvider
                    .TryGetFileFromPathAsync("Help.pdf")
                    .AsOption()
                    .Tap(file => file
                        .Using(f => topLevel.Launcher.LaunchFileAsync(f))));
        }

        /// <summary>
        /// SetProperty raises change notification only when the value actually changes, and that
        /// notification is what makes the command predicates below re-evaluate.
        /// </summary>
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

        /// <summary>
        /// Opening and creating a project start enabled. The other Can flags start false until
        /// messages turn them on.
        /// </summary>
        private bool _canOpenProject = true;
        public bool CanOpenProject
        {
            get => _canOpenProject;
            set => SetProperty(ref _canOpenProject, value);
        }

        private bool _canCreateNewProject = true;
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

        public bool IsWriteProjectToDevice
        {
            get => _isWriteProjectToDevice;
            set => SetProperty(ref _isWriteProjectToDevice, value);
        }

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

        /// <summary>
        /// DependsOn lets the bound command re-query this predicate whenever a listed property
        /// changes. Example: initialised true, started false, writing false gives true. Once
        /// WriteToDevice sets both flags, it gives false until the completion events clear them.
        /// </summary>
        [DependsOn(nameof(CodeGenerationInitialized))]
        [DependsOn(nameof(CodeGenerationStarted))]
        [DependsOn(nameof(IsWriteProjectToDevice))]
        public bool CanWriteToDevice(object? a)
        {
            return CodeGenerationInitialized
                   && CodeGenerationStarted == false
                   && IsWriteProjectToDevice == false;
        }

        /// <summary>
        /// Both flags are set before anything is sent, so building and writing are disabled and
        /// stopping is enabled at once. ProjectBuildingCompletedEvent clears CodeGenerationStarted
        /// and ProjectToDeviceWritingCompletedEvent clears IsWriteProjectToDevice. The output pane
        /// is cleared before the write request.
        /// </summary>
        public Task WriteToDevice()
        {
            return Prelude.Some(Unit.Default)
                .Tap(_ => CodeGenerationStarted = true)
                .Tap(_ => IsWriteProjectToDevice = true)
                .Tap(_ => _outputPresenter.Send(new OutputPresenter.Clear()))
                .Tap(_ => _writeProjectToDeviceService.Send(new WriteProjectToDevice()))
                .Ignore();
        }

        [DependsOn(nameof(CanConnect))]
        public bool CanOnConnect(object? a)
        {
            return _canConnect;
        }

        /// <summary>
        /// Connecting goes through the project tree presenter rather than straight to the message
        /// bus.
        /// </summary>
        public Task OnConnect()
        {
            return _projectTreePresenterAgent.Send(new ConnectToDevice());
        }

        /// <summary>
        /// Disconnecting only sends a command to pause device polling.
        /// </summary>
        public Task OnDisconnect()
        {
            return _messageBus.Send(new PauseDevicePollingCommand());
        }

        /// <summary>
        /// Stopping is allowed while either a build or a device write is running.
        /// </summary>
        [DependsOn(nameof(CodeGenerationStarted))]
        [DependsOn(nameof(IsWriteProjectToDevice))]
        public bool CanStopBuilding(object? a)
        {
            return CodeGenerationStarted || IsWriteProjectToDevice;
        }

        public Task StopBuilding()
        {
            return _cancellationAgent.Cancel();
        }

        [DependsOn(nameof(CodeGenerationInitialized))]
        [DependsOn(nameof(CodeGenerationStarted))]
        public bool CanStartBuilding(object? a)
        {
            return CodeGenerationInitialized && CodeGenerationStarted == false;
        }

        /// <summary>
        /// The flag is set before the first await so the command disables immediately. Clearing the
        /// output is awaited before the build request is sent.
        /// </summary>
        public async Task StartBuilding()
        {
            CodeGenerationStarted = true;
            await _outputPresenter.Send(new OutputPresenter.Clear());
            await _buildProjectService.Send(new Application.Messages.BuildProject());
        }

        /// <summary>
        /// Creating a project is blocked while online mode is on.
        /// </summary>
        [DependsOn(nameof(CanCreateNewProject))]
        [DependsOn(nameof(IsOnlineModeEnabled))]
        public bool CanOnCreateNewProject(object? a)
        {
            return _canCreateNewProject && IsOnlineModeEnabled == false;
        }

        /// <summary>
        /// The dialog returns null when cancelled, and then nothing changes.
        /// CodeGenerationInitialized is cleared before the target checks, so building stays
        /// disabled even if no target or modification was chosen. Example: path "D:\work" and file
        /// name "demo" give "D:\work\demo" with the project extension added. _self is passed so the
        /// service can reply to this presenter.
        /// </summary>
        public async Task OnCreateNewProject()
        {
            var projectViewModel = await ProjectCreationView.Show(_newProjectPresenter);
            if (projectViewModel == null) return;

            CodeGenerationInitialized = false;

            var target = projectViewModel.DeviceParametersPageViewModel.SelectedDeviceTarget;
            var modificationName = projectViewModel.DeviceParametersPageViewModel.SelectedModificationName;
            if (target is null
                || modificationName is null)
            {
                return;
            }

            var fileFullName = Path.Combine(
                projectViewModel.SettingsPageViewModel.Path,
                projectViewModel.SettingsPageViewModel.FileName + PathExtensions.ProjectFileExtension);

            await _createProjectService.Send(new CreateProject(
                fileFullName,
                target.TargetUniqueId,
                target.TargetFileName,
                modificationName,
                _self));
        }

        [DependsOn(nameof(CanEditConnectionSettings))]
        public bool CanOnEditConnectionSettings(object? a)
        {
            return _canEditConnectionSettings;
        }

        public Task OnEditConnectionSettings()
        {
            // Asks the project tree presenter to open the device connection settings.
            return _projectTreePresenterAgent.Send(new OpenDeviceConnectionSettings());
        }

        /// <summary>
        /// Uses the same rules as creating a project: allowed only when the flag is set and online
        /// mode is off.
        /// </summary>
        [DependsOn(nameof(CanOpenProject))]
        [DependsOn(nameof(IsOnlineModeEnabled))]
        public bool CanOnOpenProject(object? a)
        {
            return _canOpenProject && _isOnlineModeEnabled == false;
        }

        /// <summary>
        /// A null window throws. Otherwise the window's storage provider and this presenter are
        /// handed to the open-file dialog presenter.
        /// </summary>
        public Task OnOpenProject(Window view)
        {
            var storageProvider = view?.StorageProvider ?? throw new InvalidOperationException();

            return _showOpenFileDialogPresenter.Send(
                new ShowOpenFileView(storageProvider, this));
        }

        [DependsOn(nameof(CanSaveProject))]
        public bool CanOnSaveProject(object? a)
        {
            return _canSaveProject;
        }

        public Task OnSaveProject()
        {
            return _saveProjectService.Send(new SaveProject());
        }

        /// <summary>
        /// Works as a toggle. If online mode is on, it is switched off locally. If it is off, only
        /// a request is sent, and IsOnlineModeEnabled becomes true later when the EnableOnlineMode
        /// message arrives.
        /// </summary>
        public Task OnEnableOnlineMode()
        {
            if (IsOnlineModeEnabled == true)
            {
                return DisableOnlineMode();
            }

            return _messageBus.Send(new EnableOnlineModeCommand());
        }

        public Task OnShowUpdates()
        {
            return _updatesAgent.Send(new CheckUpdates(_self));
        }

        public Task UnforceAllVariables()
        {
            return _messageBus.Send(new UnforceAllVariablesCommand());
        }

        public Task OnWriteAllPreparedValues()
        {
            return _messageBus.Send(new WriteAllPreparedValuesCommand());
        }

        /// <summary>
        /// Online mode cannot be toggled while a project is being written to the device.
        /// </summary>
        [DependsOn(nameof(CanEnableOnlineMode))]
        [DependsOn(nameof(IsWriteProjectToDevice))]
        public bool CanOnEnableOnlineMode(object? a)
        {
            return CanEnableOnlineMode && IsWriteProjectToDevice == false;
        }

        public bool IsOnlineModeEnabled { get => _isOnlineModeEnabled; set => SetProperty(ref _isOnlineModeEnabled, value); }

        /// <summary>
        /// The assignment inside Some runs first, so the flag is cleared before anything else. The
        /// forced-variable and prepared-value indicators are reset, and then the project tree and
        /// both bus handlers are told to disable online mode in parallel.
        /// </summary>
        private Task DisableOnlineMode()
        {
            return Prelude.Some(IsOnlineModeEnabled = false)
                .Tap(_ => ViewModel.IsForcedVariablesExist = false)
                .Tap(_ => ViewModel.IsPreparedValuesExist = false)
                .Tap(_ => Task.WhenAll(
                    _projectTreePresenterAgent.Send(new Application.Messages.ProjectTree.DisableOnlineMode()),
                    _messageBus.Send(new DeviceCommunication.Messages.Commands.DisableOnlineModeCommand()),
                    _messageBus.Send(new PluginsBridge.Messages.Commands.DisableOnlineModeCommand())))
                .Ignore();
        }

        public MainViewModel ViewModel { get; }

        public ViewRegistrator<NewProjectPresenter, ViewModels.NewProject.NewProjectViewModel>
            ProjectCreationView
        { get; }

        public ViewRegistrator<MessageData, bool?> MessageView { get; }

        public IAsyncRelayCommand CloseCommand { get; }
        public CloseViewRequest<bool> CloseViewCommand { get; }

        public IRootDock Layout { get => _layout; set => SetProperty(ref _layout, value); }

        /// <summary>
        /// Decides whether the custom title bar is shown.
        /// </summary>
        private static bool DetectLinuxPlatform()
        {
            return System.Runtime.InteropServices.RuntimeInformation.IsOSPlatform(System.Runtime.InteropServices.OSPlatform.Linux);
        }

        public UserControlRegistrator<YesNoNotificationPresenter> UpdatesNotifyMessage { get; }
        public UserControlRegistrator<Notification> NotifyMessage { get; }

        /// <summary>
        /// Unmodified tabs close normally. A modified tab's close is cancelled and a save prompt is
        /// queued through the sync agent, and that prompt's handler later closes the tab or leaves
        /// it open.
        /// </summary>
        private void OnDockFactoryOnDockableClosing(object? a, DockableClosingArgs e)
        {
            if (e.Tab.IsModified() == false)
                return;

            _syncAgent.Post(new ShowSaveChangesView(e.Tab.UniqueId, e.Tab.DocumentUrn));
            e.Canceled = true;
        }

        /// <summary>
        /// The agent uses TaskScheduler.FromCurrentSynchronizationContext, so this constructor must
        /// run on the UI thread: that call throws when there is no synchronization context. Handler
        /// failures go to the error agent.
        /// </summary>
        public MainPresenter(
            IAgent<Exception> errorAgent)
        {
            var registrator = new MessageRegistrator(Name);

            _self = AgentModel.Agent.Start(
                Name,
                registrator.Handle,
                (ex) => errorAgent.Send(ex),
                null,
                TaskScheduler.FromCurrentSynchronizationContext());

            _syncAgent = AgentModel.Agent.StartSync(
                Name,
                _self.Send);

            // Each registered message type is routed to the Handle overload that matches its type.
            registrator.RegisterHandler<UpdateTitle>(Handle);
            registrator.RegisterHandler<LoadTarget>(Handle);
            registrator.RegisterHandler<UpdateDeviceViewModel>(Handle);
            registrator.RegisterHandler<CodeGenerationInitialized>(Handle);
            registrator.RegisterHandler<ProjectBuildingCompletedEvent>(Handle);
            registrator.RegisterHandler<ProjectToDeviceWritingCompletedEvent>(Handle);
            registrator.RegisterHandler<Application.Messages.CloseAllDocuments>(Handle);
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
            registrator.RegisterHandler<VariableReadyToWriteToDeviceEvent>(Handle);
            registrator.RegisterHandler<ResetProject>(Handle);
            registrator.RegisterHandler<ProjectCreationEndedEvent>(Handle);
        }

        /// <summary>
        /// A lifetime that is not a classic desktop lifetime throws. _isClosing is set before
        /// TryShutdown so OnClosing lets the resulting close through. The message's completion
        /// callback is then invoked if it is present.
        /// </summary>
        private void Handle(ShutdownApplication c)
        {
            (Avalonia.Application.Current.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime)
                .AsOption()
                .IfNone(() => throw new InvalidOperationException())
                .Tap(_ => _isClosing = true)
                .Tap(lifetime => lifetime.TryShutdown())
                .Bind(_ => c.OnCompleted)
                .Tap(func => func.Invoke());
        }

        /// <summary>
        /// Shows a success notification for twelve seconds whose Yes action runs the message's
        /// OnYes callback when it has one. HasUpdates is also raised on the view model.
        /// </summary>
        private void Handle(UpdatesDiscovered msg)
        {
            Prelude.Some(Unit.Default)
                .Tap(_ => UpdatesNotifyMessage.Show(new YesNoNotificationPresenter(
                    () => msg.OnYes.Tap(func => func.Invoke()),
                    NotificationType.Success,
                    TimeSpan.FromSeconds(12))
                {
                    ViewModel =
                    {
                        Title = msg.Title,
                        Message = msg.Text
                    }
                }))
                .Tap(_ => ViewModel.HasUpdates = true)
                .Ignore();
        }

        /// <summary>
        /// Runs the same update check as OnShowUpdates, but triggered by a message.
        /// </summary>
        private void Handle(CheckForUpdates c)
        {
            _updatesAgent.Send(new CheckUpdates(_self));
        }

        private Task Handle(LoadTarget a)
        {
            return _messageBus.Send(new LoadTargetsCommand());
        }

        /// <summary>
        /// Opens the selected file and names this presenter as the reply address.
        /// </summary>
        private Task Handle(ProjectFileSelected ev)
        {
            return _openProjectService.Send(new OpenProject(ev.FileName, _self));
        }

        /// <summary>
        /// Saving is disabled only after the document dock has finished closing the documents.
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

        private void Handle(ProjectToDeviceWritingCompletedEvent a)
        {
            IsWriteProjectToDevice = false;
        }

        private void Handle(ProjectBuildingCompletedEvent a)
        {
            CodeGenerationStarted = false;
        }

        private void Handle(CodeGenerationInitialized a)
        {
            CodeGenerationInitialized = true;
        }

        /// <summary>
        /// Online mode may be enabled only when the device is Connected and its application is
        /// running. Example: Connected but not running gives false, and if online mode was on it is
        /// switched off here.
        /// </summary>
        private void Handle(UpdateDeviceViewModel c)
        {
            ViewModel.ConnectionStatus = c.ConnectionStatus;
            ViewModel.DeviceIpAddress = c.DeviceIpAddress;
            CanEnableOnlineMode = ViewModel.ConnectionStatus == ConnectionStatus.Connected
                                  && c.IsApplicationOnDeviceRunning;

            if (IsOnlineModeEnabled == true && CanEnableOnlineMode == false)
            {
                DisableOnlineMode();
            }
        }

        /// <summary>
        /// Example: title "Pump" with IsModified true gives the application title followed by " -
        /// Pump*". A blank title is replaced by a fixed placeholder.
        /// </summary>
        private void Handle(UpdateTitle c)
        {
            ViewModel.Title = Resources.AppTitle + " - " +
                              (string.IsNullOrWhiteSpace(c.Title) ? "Без имени" : c.Title) +
                              (c.IsModified ? "*" : string.Empty);
        }

        /// <summary>
        /// Asks a yes/no question and returns the answer, which can be true, false or null, to the
        /// sender along with the original header.
        /// </summary>
        private async Task Handle(ShowMessageView<ProjectPreviousSavingHeader> c)
        {
            bool? result = await MessageView.Show(new MessageData(
                c.Message,
                MessageBoxButtons.YesNo,
                MessageBoxImages.None));

            await c.Sender.Send(new ShowMessageViewResult<ProjectPreviousSavingHeader>(
                c.Header, result, _self));
        }

        /// <summary>
        /// A dismissed prompt (null) leaves the tab open, because its close was already cancelled.
        /// Yes saves the component through the bus, and a one-shot reply channel closes the tab
        /// only if the save did not fail. No rolls back the changes and closes the tab in parallel.
        /// </summary>
        private async Task Handle(ShowSaveChangesView c)
        {
            bool? result = await MessageView.Show(new MessageData(
                Resources.SaveChangesMessageBoxMessage,
                MessageBoxButtons.YesNo,
                MessageBoxImages.None));

            if (result == null)
            {
                return;
            }

            if (result == true)
            {
                await _messageBus.Send(new SaveComponentCommand(c.TabId, c.TabPluginUrn,
                    _returnAddress.CreateHeader<SaveComponentResult>(
                        _returnAddress.CreateSingleMessageChannel<SaveComponentResult>(
                            saveResult =>
                            {
                                if (saveResult.IsFailure == false)
                                {
                                    return _documentDock.Send(new CustomDocumentDock.CloseDocument(c.TabId.ToString(), false));
                                }

                                return Task.CompletedTask;
                            }))));
                return;
            }

            await Task.WhenAll(
                _messageBus.Send(new RollbackComponentChangesCommand(c.TabId, c.TabPluginUrn)),
                _documentDock.Send(new CustomDocumentDock.CloseDocument(c.TabId.ToString(), true)));
        }

        /// <summary>
        /// Warning and Error icons both map to the warning image, and every other icon shows no
        /// image.
        /// </summary>
        private Task Handle(ShowMessageViewCommand c)
        {
            var image = c.Icon is MessageIcon.Warning or MessageIcon.Error
                ? MessageBoxImages.Warning
                : MessageBoxImages.None;

            return MessageView.Show(new MessageData(c.Message,
                MessageBoxButtons.Ok,
                image,
                c.Header));
        }

        /// <summary>
        /// Lets the next window close be intercepted again.
        /// </summary>
        private void Handle(ClosingCancelled a)
        {
            _isClosing = false;
        }

        private void Handle(EnableOnlineMode a)
        {
            IsOnlineModeEnabled = true;
        }

        private void Handle(AllVariablesUnforcedEvent a)
        {
            ViewModel.IsForcedVariablesExist = false;
        }

        private void Handle(ForcedVariablesDiscovered a)
        {
            ViewModel.IsForcedVariablesExist = true;
        }

        private void Handle(AllPreparedValuesWrittenEvent a)
        {
            ViewModel.IsPreparedValuesExist = false;
        }

        private void Handle(VariableReadyToWriteToDeviceEvent a)
        {
            ViewModel.IsPreparedValuesExist = true;
        }

        private void Handle(ShowNotificationCommand c)
        {
            NotifyMessage.Show(new Notification(c.Header, c.Message, NotificationType.Error));
        }

        /// <summary>
        /// Disables every project action, including open and create, and marks the device as not
        /// connected. The reset callback runs last, after all flags are cleared.
        /// </summary>
        private void Handle(ResetProject c)
        {
            Prelude.Some()
                .Tap(_ => CodeGenerationInitialized = false)
                .Tap(_ => CanSaveProject = false)
                .Tap(_ => CanEnableOnlineMode = false)
                .Tap(_ => CanConnect = false)
                .Tap(_ => CanOpenProject = false)
                .Tap(_ => CanCreateNewProject = false)
                .Tap(_ => ViewModel.ConnectionStatus = ConnectionStatus.NotConnected)
                .Tap(_ => c.OnReset.Invoke())
                ;
        }

        /// <summary>
        /// Re-enables save, connect, open and create. Code generation and online mode stay off
        /// until their own messages arrive.
        /// </summary>
        private void Handle(ProjectCreationEndedEvent ev)
        {
            Prelude.Some()
                .Tap(_ => CanSaveProject = true)
                .Tap(_ => CanConnect = true)
                .Tap(_ => CanOpenProject = true)
                .Tap(_ => CanCreateNewProject = true)
                ;
        }

        /// <summary>
        /// Messages sent here are handled on the UI-thread agent.
        /// </summary>
        public Task Send(object message)
        {
            return _self.Send(message);
        }

        /// <summary>
        /// Posts go through the sync agent, which forwards them to the same asynchronous agent.
        /// </summary>
        public void Post(object message)
        {
            _syncAgent.Post(message);
        }

        /// <summary>
        /// The sync agent is stopped before the agent it forwards to, and each stop is awaited
        /// until it completes.
        /// </summary>
        public StopWaiting Stop()
        {
            return new StopWaiting(StopAgents());
        }

        public string Name => Agent.NameFromType<MainPresenter>();

        private async Task StopAgents()
        {
            await _syncAgent.Stop().CompletionTask;
            await _self.Stop().CompletionTask;
        }
    }
}
