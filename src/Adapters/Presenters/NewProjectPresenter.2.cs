/*
 * Drives the new-project dialog. It owns the dialog view model, builds the settings and
 * device-parameters page presenters around that model's page models, and exposes commands that
 * switch the current page or recompute the default project file name. It also runs as an agent:
 * its only accepted message, UpdateTargetViewModels, replaces the device list shown on the device
 * page. Both ways out go through CloseViewCommand, which receives null from Cancel and the view
 * model from Create, so the listener can tell them apart.
 */
using AgentModel;
using AgentModel.Contract;
using AvaloniaEdit.Utils;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using BrariTix.Infrastructure.Adapters.Messages.Targets;
using BrariTix.Infrastructure.Adapters.ViewModels;
using BrariTix.Infrastructure.Adapters.ViewModels.NewProject;
using System;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows.Input;
using System.IO;

namespace BrariTix.Infrastructure.Adapters.Presenters;

public class NewProjectPresenter : ObservableObject, IAgent
{
    private readonly IAgent _self;

    public ViewRegistrator<Application.Messages.MessageData, bool> MessageView { get; } = new();

    private readonly IFindProjectFileName _findProjectFileName;

    public NewProjectViewModel ViewModel { get; }

    public CloseViewRequest<NewProjectViewModel> CloseViewCommand { get; }

    public NewProjectDeviceParametersPresenter DeviceParametersPresenter { get; }

    public NewProjectSettingsPresenter SettingsPresenter { get; }

    public ICommand NavigateToSettingsViewCommand { get; }

    public ICommand UpdateDefaultProjectFileNameCommand { get; }

    public ICommand NavigateToDeviceParametersViewCommand { get; }

    public NewProjectPresenter(
        IAgent<Exception> errorHandler,
        IShowOpenFolderDialog selectFolderDialog,
        IFindProjectFileName findProjectFileName)
    {
        // The agent is started first, with exceptions from HandleMessage routed to errorHandler;
        // Send, Name and Stop below all delegate to this instance.
        _self = Agent.Start(
            Agent.NameFromType(this),
            HandleMessage,
            errorHandler.Send);
        _findProjectFileName = findProjectFileName;

        // The initial path is the default project folder followed by a separator, so later code
        // can cut everything after the last separator to recover the folder.
        ViewModel = new(
            [],
            [],
            $"{PathExtensions.DefaultProjectPath}{Path.DirectorySeparatorChar}",
            Environment.UserName,
            PathExtensions.DefaultProjectName,
            "St"
            );

        DeviceParametersPresenter = new(ViewModel.DeviceParametersPageViewModel);
        SettingsPresenter = new(ViewModel.SettingsPageViewModel, selectFolderDialog);

        CloseViewCommand = new();

        UpdateDefaultProjectFileNameCommand = new AsyncRelayCommand(HandleUpdateDefaultProjectFileName);
        NavigateToSettingsViewCommand = new AsyncRelayCommand(HandleNavigateToSettingsView);
        NavigateToDeviceParametersViewCommand = new AsyncRelayCommand(HandleNavigateToDeviceParametersView);


        // Registers both page presenters as the selectable views; the navigation commands switch
        // CurrentView between these same instances.
        ViewModel.Views =
        [
            SettingsPresenter,
            DeviceParametersPresenter
        ];
    }

    private Task HandleUpdateDefaultProjectFileName()
    {
        var viewModel = ViewModel.SettingsPageViewModel;

        // Keeps the path up to and including its last separator, so with '/' as separator
        // "/home/u/Projects/Old" becomes "/home/u/Projects/". If there is no separator,
        // LastIndexOf gives -1 and the path becomes empty.
        viewModel.Path = viewModel.Path[..(viewModel.Path.LastIndexOf(Path.DirectorySeparatorChar) + 1)];

        // A file name is looked up for that folder and appended to it, and validation errors are
        // then refreshed against the new path and name.
        viewModel.FileName = _findProjectFileName.FindBy(viewModel.Path);
        viewModel.Path += viewModel.FileName;

        SettingsPresenter.ViewModel.UpdateErrors();

        return Task.CompletedTask;
    }

    private Task HandleNavigateToSettingsView()
    {
        if (!Equals(ViewModel.CurrentView, SettingsPresenter))
        {
            ViewModel.CurrentView = SettingsPresenter;
        }

        return Task.CompletedTask;
    }

    private Task HandleNavigateToDeviceParametersView()
    {
        // Moving to the device page turns off the settings page's initial-focus flag before
        // switching views.
        SettingsPresenter.ViewModel.CanSetInitFocus = false;

        if (!Equals(ViewModel.CurrentView, DeviceParametersPresenter))
        {
            ViewModel.CurrentView = DeviceParametersPresenter;
        }

        return Task.CompletedTask;
    }

    public void HandleCancel()
    {
        CloseViewCommand.Execute(null);
    }

    public void HandleCreate()
    {
        CloseViewCommand.Execute(ViewModel);
    }

    private Task HandleMessage(object msg)
    {
        // Any message type other than UpdateTargetViewModels throws UnhandledMessageException.
        return msg switch
        {
            UpdateTargetViewModels u => HandleUpdateTargetViewModels(u),
            _ => throw new UnhandledMessageException(Name, msg),
        };
    }

    private Task HandleUpdateTargetViewModels(UpdateTargetViewModels msg)
    {
        // The list is cleared before adding, so the devices are replaced rather than appended to.
        ViewModel.DeviceParametersPageViewModel.Children.Clear();
        ViewModel.DeviceParametersPageViewModel.Children.AddRange(msg.Devices);

        return Task.CompletedTask;
    }

    // ------------- IAgent Implementation -------------

    public Task Send(object message) => _self.Send(message);
    public string Name => _self.Name;
    public StopWaiting Stop() => _self.Stop();
}
