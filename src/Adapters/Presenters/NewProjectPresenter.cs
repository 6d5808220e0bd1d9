/*
 * Coordinates the new-project wizard. It builds the wizard view model from the default project
 * folder, the user name and the default project name, creates the settings and device-parameters
 * pages, and switches CurrentView between them through commands. It also runs as an agent whose
 * handler accepts only UpdateTargetViewModels, which replaces the device list on the device page;
 * any other message throws UnhandledMessageException. Cancel and Create both finish through
 * CloseViewCommand.
 */
using System.Windows.Input;
using AgentModel;
using AgentModel.Contract;
using Application.Messages;
using AvaloniaEdit.Utils;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using BrariTix.Infrastructure.Adapters.Messages.Targets;
using BrariTix.Infrastructure.Adapters.ViewModels.NewProject;

namespace BrariTix.Infrastructure.Adapters.Presenters;

public class NewProjectPresenter : ObservableObject, IAgent
{
    private readonly IAgent _self;
    private readonly IFindProjectFileName _findProjectFileName;

    public NewProjectViewModel ViewModel { get; }

    public ViewRegistrator<MessageData, bool> MessageView { get; } = new();

    public CloseViewRequest<NewProjectViewModel> CloseViewCommand { get; }
    public NewProjectDeviceParametersPresenter DeviceParametersPresenter { get; }
    public NewProjectSettingsPresenter SettingsPresenter { get; }

    public ICommand? NavigateToSettingsViewCommand { get; }
    public ICommand? UpdateDefaultProjectFileNameCommand { get; }
    public ICommand? NavigateToDeviceParametersViewCommand { get; }

    public NewProjectPresenter(
        IAgent<Exception> errorHandler,
        IShowOpenFolderDialog selectFolderDialog,
        IFindProjectFileName findProjectFileName)
    {
        // HandleMessage runs for messages given to Send; Send, Stop and Name below only forward to
        // this agent.
        _self = Agent.Start(Agent.NameFromType(this), HandleMessage, errorHandler.Send, scheduler: TaskScheduler.FromCurrentSynchronizationContext());
        _findProjectFileName = findProjectFileName;
        // The trailing separator makes the initial path a bare folder prefix, so the
        // last-separator slicing in HandleUpdateDefaultProjectFileName keeps it whole.
        ViewModel = new NewProjectViewModel([], [], $"{PathExtensions.DefaultProjectPath}{Path.DirectorySeparatorChar}",
            Environment.UserName, PathExtensions.DefaultProjectName, "St");
        DeviceParametersPresenter = new(ViewModel.DeviceParametersPageViewModel);
        SettingsPresenter = new(ViewModel.SettingsPageViewModel, selectFolderDialog);
        CloseViewCommand = new();
        UpdateDefaultProjectFileNameCommand = new AsyncRelayCommand(HandleUpdateDefaultProjectFileName);
        NavigateToSettingsViewCommand = new AsyncRelayCommand(HandleNavigateToSettingsView);
        NavigateToDeviceParametersViewCommand = new AsyncRelayCommand(HandleNavigateToDeviceParametersView);
        // The navigation commands only ever assign one of these two instances to CurrentView.
        ViewModel.Views = [SettingsPresenter, DeviceParametersPresenter];
    }

    private Task HandleUpdateDefaultProjectFileName()
    {
        var settingsViewModel = ViewModel.SettingsPageViewModel;
        // Cuts the path after its last separator: "C:\Projects\Old.st" becomes "C:\Projects\". If
        // there is no separator, LastIndexOf gives -1 and the slice [..0] leaves an empty path.
        settingsViewModel.Path = settingsViewModel.Path[..(settingsViewModel.Path.LastIndexOf(Path.DirectorySeparatorChar) + 1)];
        // The file name is looked up for the folder only, and then appended, so Path always ends
        // with the name that FindBy returned.
        settingsViewModel.FileName = _findProjectFileName.FindBy(settingsViewModel.Path);
        settingsViewModel.Path += settingsViewModel.FileName;
        // Validation is re-run because both Path and FileName were just changed.
        SettingsPresenter.ViewModel.UpdateErrors();
        return Task.CompletedTask;
    }

    private Task HandleNavigateToSettingsView()
    {
        if (ViewModel.CurrentView != SettingsPresenter)
        {
            ViewModel.CurrentView = SettingsPresenter;
        }
        return Task.CompletedTask;
    }

    private Task HandleNavigateToDeviceParametersView()
    {
        // Cleared on every request for the device page, even when that page is already shown.
        SettingsPresenter.ViewModel.CanSetInitFocus = false;
        if (ViewModel.CurrentView != DeviceParametersPresenter)
        {
            ViewModel.CurrentView = DeviceParametersPresenter;
        }
        return Task.CompletedTask;
    }

    /// <summary>
    /// Closes with a null result, which is how cancel is told apart from Create.
    /// </summary>
    public void HandleCancel()
    {
        CloseViewCommand.Execute(null);
    }

    /// <summary>
    /// Closes with the filled wizard view model as the result.
    /// </summary>
    public void HandleCreate()
    {
        CloseViewCommand.Execute(ViewModel);
    }

    private Task HandleMessage(object msg)
    {
        return msg switch
        {
            UpdateTargetViewModels message
                => HandleUpdateTargetViewModels(message),

            _ => throw new UnhandledMessageException(Name, msg)
        };
    }

    private Task HandleUpdateTargetViewModels(UpdateTargetViewModels msg)
    {
        // The list is cleared first, so each update replaces the devices instead of adding to
        // earlier ones.
        ViewModel.DeviceParametersPageViewModel.Children.Clear();
        ViewModel.DeviceParametersPageViewModel.Children.AddRange(msg.Devices);
        return Task.CompletedTask;
    }

    public Task Send(object message) => _self.Send(message);
    public StopWaiting Stop() => _self.Stop();
    public string Name => _self.Name;
}
