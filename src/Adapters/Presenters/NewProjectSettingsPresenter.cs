/*
 * Backs the settings page of the new-project wizard. One command opens a folder picker through the
 * calling control's top-level storage provider and rebuilds the path as the chosen folder plus the
 * current file name. The other command rewrites the file-name part of the path after the name is
 * edited. Both commands end by re-running validation on the view model, except that the second
 * returns first, leaving Path and the errors as they are, when the file name already has an error.
 * A third command only re-runs the validation; the page runs it when a box is edited.
 */
using System.Windows.Input;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using CommunityToolkit.Mvvm.Input;
using Dock.Model.Mvvm.Controls;
using BrariTix.Infrastructure.Adapters.ViewModels.NewProject;

namespace BrariTix.Infrastructure.Adapters.Presenters;

public class NewProjectSettingsPresenter : Tool
{
    private readonly IShowOpenFolderDialog _showOpenFolderDialog;

    public NewProjectSettingsViewModel ViewModel { get; }

    public ICommand OpenFolderDialogCommand { get; }
    public ICommand? UpdateProjectPathCommand { get; }

    public ICommand UpdateErrorsCommand { get; }

    public NewProjectSettingsPresenter(NewProjectSettingsViewModel viewModel, IShowOpenFolderDialog showOpenFolderDialog)
    {
        ViewModel = viewModel;
        _showOpenFolderDialog = showOpenFolderDialog;
        OpenFolderDialogCommand = new AsyncRelayCommand<UserControl>(HandleOpenFolderDialog);
        UpdateProjectPathCommand = new AsyncRelayCommand(HandleUpdateProjectPath);
        UpdateErrorsCommand = new AsyncRelayCommand(HandleUpdateErrors);
    }

    private async Task HandleOpenFolderDialog(UserControl userControl)
    {
        // Throws InvalidOperationException when the control has no top-level or that top-level has
        // no storage provider; the discard exists only to bind provider.
        _ = TopLevel.GetTopLevel(userControl)?.StorageProvider is not { } provider
            ? throw new InvalidOperationException()
            : provider;

        var selectedFolder = await _showOpenFolderDialog.Show(provider, ViewModel.Path);

        // A null or empty result, as from a cancelled dialog, leaves Path unchanged, but
        // validation still runs.
        if (!string.IsNullOrEmpty(selectedFolder))
        {
            ViewModel.Path = Path.Combine(selectedFolder, ViewModel.FileName);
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
        // A file name with a validation error is not copied into Path, and the existing errors are
        // left untouched.
        if (ViewModel.ValidationErrors.ContainsKey(nameof(ViewModel.FileName)))
        {
            return Task.CompletedTask;
        }
        // Keeps everything up to and including the last separator, so "C:\P\a.st" with FileName
        // "b.st" becomes "C:\P\b.st".
        ViewModel.Path = ViewModel.Path[..(ViewModel.Path.LastIndexOf(Path.DirectorySeparatorChar) + 1)] + ViewModel.FileName;
        ViewModel.UpdateErrors();
        return Task.CompletedTask;
    }
}
