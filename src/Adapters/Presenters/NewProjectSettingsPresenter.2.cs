/*
 * Backs the project settings page. It holds the settings view model and exposes commands that pick
 * a folder through a dialog, rebuild the project path after the file name changes, and refresh
 * validation errors. Path stores the folder and the file name together, so each command that
 * changes one part rebuilds the whole path and then re-runs validation.
 */
using Avalonia.Controls;
using Avalonia.Platform.Storage;
using CommunityToolkit.Mvvm.Input;
using BrariTix.Infrastructure.Adapters.ViewModels.NewProject;
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Input;

namespace BrariTix.Infrastructure.Adapters.Presenters;

public class NewProjectSettingsPresenter : Dock.Model.Mvvm.Controls.Tool
{
    private readonly IShowOpenFolderDialog _showOpenFolderDialog;

    public NewProjectSettingsViewModel ViewModel { get; }

    public ICommand OpenFolderDialogCommand { get; }

    public ICommand UpdateProjectPathCommand { get; }

    public ICommand UpdateErrorsCommand { get; }

    public NewProjectSettingsPresenter(
        NewProjectSettingsViewModel viewModel,
        IShowOpenFolderDialog showOpenFolderDialog)
    {
        ViewModel = viewModel;
        _showOpenFolderDialog = showOpenFolderDialog;

        OpenFolderDialogCommand = new AsyncRelayCommand<UserControl>(HandleOpenFolderDialog);
        UpdateProjectPathCommand = new AsyncRelayCommand(HandleUpdateProjectPath);
        UpdateErrorsCommand = new AsyncRelayCommand(HandleUpdateErrors);
    }

    private async Task HandleOpenFolderDialog(UserControl? userControl)
    {
        // The command parameter is the control hosting the page, and it is needed to reach its
        // window's storage provider. If no top level is found, the command throws
        // InvalidOperationException.
        var topLevel = TopLevel.GetTopLevel(userControl!);
        var storageProvider = topLevel?.StorageProvider ?? throw new InvalidOperationException();

        var folder = await _showOpenFolderDialog.Show(storageProvider);

        // A null or empty dialog result leaves Path unchanged, but errors are still refreshed
        // below.
        if (!string.IsNullOrEmpty(folder))
        {
            ViewModel.Path = Path.Combine(folder, ViewModel.FileName);
        }

        ViewModel.UpdateErrors();
    }

    private Task HandleUpdateErrors()
    {
        ViewModel.UpdateErrors();
        return Task.CompletedTask;
    }

    private Task HandleUpdateProjectPath()
    {
        // While the file name has a validation error, Path is left as it is.
        if (ViewModel.ValidationErrors.ContainsKey(nameof(NewProjectSettingsViewModel.FileName)))
        {
            return Task.CompletedTask;
        }

        // Replaces everything after the last separator with the file name, so "/p/Old" with
        // FileName "New" becomes "/p/New".
        ViewModel.Path = ViewModel.Path[..(ViewModel.Path.LastIndexOf(Path.DirectorySeparatorChar) + 1)] + ViewModel.FileName;
        ViewModel.UpdateErrors();

        return Task.CompletedTask;
    }
}
