/*
 * Drives the main window's menus, dialogs, notifications and windows through a Ui kernel and
 * checks what appears on screen, in the view models, in the log files and on disk. File and folder
 * dialogs are rebound in the kernel to classes that return fixed paths, and this is done before
 * the window is shown. The local Show clears ui.Opened right after showing the main window, so a
 * later wait for a window finds only windows opened by the test's own steps. Log() reads every
 * file in the logs folder, so the checks match text written by any earlier run as well.
 */
using Application;
using Application.Messages;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Documents;
using Avalonia.Controls.Notifications;
using Avalonia.Headless.XUnit;
using Avalonia.LogicalTree;
using Avalonia.Platform.Storage;
using Avalonia.Styling;
using Avalonia.Threading;
using Avalonia.VisualTree;
using BrariTix.Infrastructure.Adapters;
using BrariTix.Infrastructure.Adapters.Messages;
using BrariTix.Infrastructure.Adapters.Presenters;
using BrariTix.Infrastructure.Details;
using BrariTix.Infrastructure.Details.Views;
using BrariTix.Infrastructure.Properties;
using BrariTix.Messages.Commands;
using EditorModule.MessageSystem;
using MessageBus;
using Ninject;
using ProjectTree.Messages.Events;
using UniformResourceName;
using Xunit;

namespace BrariTix.Infrastructure.Tests;

public class MainWindowJobsTests
{
    [AvaloniaFact]
    public async Task Build_is_offered_once_the_back_end_reports_code_generation_ready()
    {
        using var ui = new Ui();
        var window = Show(ui);
        var build = Ui.Find<Button>(window, b => Equals(b.Content, "Build"));
        Assert.False(build.IsEffectivelyEnabled);

        // Opens a project that contains only a target line.
        await ProjectJobsTests.Opened(ui, ui.Kernel.Get<MainPresenter>(), Ui.ProjectJson("target=" + Guid.Empty));

        await Ui.Until(() => build.IsEffectivelyEnabled);
    }

    [AvaloniaFact]
    public void The_view_menu_switches_between_dark_and_light_themes()
    {
        using var ui = new Ui();
        var window = Show(ui);

        // Each click changes the application's ActualThemeVariant before the menu item returns.
        Ui.Click(Ui.Find<MenuItem>(window, m => Equals(m.Header, "_Dark theme")));
        Assert.Equal(ThemeVariant.Dark, Avalonia.Application.Current!.ActualThemeVariant);
        Ui.Click(Ui.Find<MenuItem>(window, m => Equals(m.Header, "_Light theme")));
        Assert.Equal(ThemeVariant.Light, Avalonia.Application.Current!.ActualThemeVariant);
    }

    [AvaloniaFact]
    public async Task About_lists_the_program_components_and_the_log_gets_them_at_load()
    {
        using var ui = new Ui();
        Show(ui);

        // Not awaited: the test goes on to find the About window while the command's task may
        // still be running.
        _ = ui.Kernel.Get<MainPresenter>().OnShowApplicationWindow();
        var about = await ui.Window<ApplicationInfoWindow>();
        var info = ((ApplicationInfoPresenter)about.DataContext!).ViewModel;
        // The component list fills in after the window opens, so the test waits for Ninject to
        // appear.
        await Ui.Until(() => info.BuildComponents.Any(c => c.Name == "Ninject"));
        Assert.Equal(Resources.AppTitle, info.Application!.Name);

        await Ui.Until(() => Log().Contains(Resources.Log_SystemComponentList + ":"));
        // Each component is written to the log on its own line, indented by three spaces and
        // followed by " - ".
        Assert.Contains("   Ninject - ", Log());
    }

    [AvaloniaFact]
    public async Task The_wizard_checks_the_settings_lists_the_targets_and_creates_the_chosen_project()
    {
        using var ui = new Ui();
        var folder = Directory.CreateTempSubdirectory().FullName;
        // The folder dialog is replaced by one that always returns the new temporary folder.
        ui.Kernel.Rebind<IShowOpenFolderDialog>().ToConstant(new PickedFolder(folder));
        var window = Show(ui);
        var wizard = ui.Kernel.Get<NewProjectPresenter>();
        var settings = wizard.ViewModel.SettingsPageViewModel;
        var device = wizard.ViewModel.DeviceParametersPageViewModel;

        _ = ui.Kernel.Get<MainPresenter>().OnCreateNewProject();
        var view = await ui.Window<NewProjectWindow>();
        var page = Ui.Find<NewProjectSettingsPage>(view, _ => true);
        // The wizard focuses the file name box when it opens. Moving focus to the path box and
        // typing "Line" produces exactly one Path error.
        await Ui.Until(() => page.FileNameBox.IsFocused);
        page.PathBox.Focus();
        page.PathBox.Text = "Line";
        await Ui.Until(() => settings.GetErrors("Path").Cast<string>().SequenceEqual([Resources.NewProject_Errors_SavePathContainsInvalidCharacters]));
        settings.FileName = "";
        // UpdateErrors recomputes the errors after FileName is set directly.
        settings.UpdateErrors();
        Assert.Equal([Resources.NewProject_Errors_ProjectNameCannotBeEmpty], settings.GetErrors("FileName").Cast<string>());
        settings.FileName = "Line1";
        // The folder command receives the page and sets Path to the chosen folder plus the file
        // name.
        wizard.SettingsPresenter.OpenFolderDialogCommand.Execute(page);
        await Ui.Until(() => settings.Path == Path.Combine(folder, "Line1"));
        Assert.False(settings.HasErrors);

        wizard.NavigateToDeviceParametersViewCommand!.Execute(null);
        await Ui.Until(() => device.Children.Count == 2);
        // Chooses the second target, so the target ID written to the project file must be that
        // target's ID.
        device.SelectedDeviceTarget = device.Children[1];
        wizard.HandleCreate();

        var project = Path.Combine(folder, "Line1", "Line1" + PathExtensions.ProjectFileExtension);
        // The project is created in folder/Line1/Line1 with the project extension, and the window
        // title then names it.
        await Ui.Until(() => File.Exists(project) && window.Title == Resources.AppTitle + " - Line1");
        Assert.Contains(device.Children[1].TargetUniqueId.ToString(), File.ReadAllText(project));
    }

    [AvaloniaFact]
    public async Task Open_project_offers_project_files_and_opens_the_chosen_one()
    {
        using var ui = new Ui();
        var file = Path.Combine(Directory.CreateTempSubdirectory().FullName, "Pump" + PathExtensions.ProjectFileExtension);
        await File.WriteAllTextAsync(file, Ui.ProjectJson("target=" + Guid.NewGuid()));
        // The file dialog returns the project file and records the filter it was given.
        var dialog = new PickedFile(file);
        ui.Kernel.Rebind<IShowOpenFileDialog>().ToConstant(dialog);
        var window = Show(ui);
        var presenter = ui.Kernel.Get<MainPresenter>();

        await presenter.OnOpenProject(window);

        await Ui.Until(() => window.Title == Resources.AppTitle + " - Pump" && presenter.CanSaveProject);
        // The open dialog's filter holds only the project extension.
        Assert.Equal(["*" + PathExtensions.ProjectFileExtension], dialog.Filter!.Patterns);
    }

    [AvaloniaFact]
    public async Task A_message_from_the_back_end_shows_a_message_box()
    {
        using var ui = new Ui();
        Show(ui);

        // No project is open, so the write fails and the back end sends a message box.
        await ui.Kernel.Get<MainPresenter>().WriteToDevice();

        var box = await ui.Window<Window>();
        Assert.Equal("Write to device", box.Title);
        Assert.True(Shows(box, "The project was not written to the device: its build failed."));
    }

    [AvaloniaFact]
    public async Task A_language_server_that_cannot_start_appears_as_an_error_notification_in_the_main_window()
    {
        using var ui = new Ui();
        var window = Show(ui);

        // The path is set only around the completion call and cleared right after it.
        Environment.SetEnvironmentVariable("BRARITIX_LANGUAGESERVERPATH", "missing-language-server");
        await Assert.ThrowsAnyAsync<Exception>(() => ui.Kernel.Get<LanguageServerGateway.Contract.ILanguageServerGateway>().GetCompletion(new(Guid.NewGuid(), "Main", "body"), "x", 1));
        Environment.SetEnvironmentVariable("BRARITIX_LANGUAGESERVERPATH", null);

        await Ui.Until(() => window.GetVisualDescendants().OfType<NotificationCard>().Any());
    }

    [AvaloniaFact]
    public async Task An_update_notification_runs_its_action_on_yes_and_either_button_closes_it()
    {
        using var ui = new Ui();
        var window = Show(ui);
        var accepted = false;

        // No comes first, then Yes. Accepted is still false after No, so the Yes round shows that
        // only Yes runs the action.
        foreach (var button in new[] { "NoButton", "YesButton" })
        {
            // The notification's action sets accepted to true.
            await ui.Kernel.Get<MainPresenter>().Send(new UpdatesDiscovered("Version 2 is out", "Update", () => Task.FromResult(accepted = true)));
            await Ui.Until(() => window.GetVisualDescendants().OfType<YesNoNotificationView>().Any());
            // Finds the card holding the yes/no view and presses its button through the button's
            // automation peer.
            var card = window.GetVisualDescendants().OfType<NotificationCard>().Single(c => c.GetVisualDescendants().OfType<YesNoNotificationView>().Any());
            ((Avalonia.Automation.Provider.IInvokeProvider)Avalonia.Automation.Peers.ControlAutomationPeer.CreatePeerForElement(card.GetVisualDescendants().OfType<YesNoNotificationView>().Single().FindControl<Button>(button)!)).Invoke();
            await Ui.Until(() => card.IsClosing || card.IsClosed);
            Assert.Equal(button == "YesButton", accepted);
            // Waits until the view is gone so the next round's search does not find the old card.
            await Ui.Until(() => !window.GetVisualDescendants().OfType<YesNoNotificationView>().Any());
        }
    }

    [AvaloniaFact]
    public async Task The_progress_window_stays_when_another_operation_ends()
    {
        using var ui = new Ui();
        Show(ui);
        var presenter = ui.Kernel.Get<MainPresenter>();
        var bus = ui.Kernel.Get<IMessageBus>();

        await bus.Send(new ShowOperationProgressWindowCommand(Guid.NewGuid(), "Reading the device"));
        var progress = await ui.Window<OperationProgressWindow>();
        // The close carries a new Guid that does not match the one the window was shown with.
        await bus.Send(new CloseOperationProgressWindowCommand(Guid.NewGuid()));
        // The presenter takes its messages in order: once this one is in, the close is too.
        await presenter.Send(new Application.Messages.MainPresenter.UpdateSaveProjectButton(true));
        await Ui.Until(() => presenter.CanSaveProject);

        // The window opened under a different Guid is still visible.
        Assert.True(progress.IsVisible);
    }

    [AvaloniaFact]
    public async Task An_unhandled_exception_is_logged_and_shows_the_system_error_window()
    {
        using var ui = new Ui();
        Show(ui);
        var message = "Lost " + Guid.NewGuid();

        // Throws on the UI thread, outside any of the test's own calls.
        Dispatcher.UIThread.Post(() => throw new InvalidOperationException(message));

        var error = await ui.Window<SystemErrorView>();
        await Ui.Until(() => Log().Contains(message));
        // Runs the command of the window's default button, which hides the error window.
        Ui.Find<Button>(error, b => b.IsDefault).Command!.Execute(null);
        await Ui.Until(() => !error.IsVisible);
    }

    /// <summary>
    /// Clears ui.Opened after showing, so the windows opened at start-up are not counted.
    /// </summary>
    private static MainWindow Show(Ui ui)
    {
        var window = ui.Kernel.Get<MainWindow>();
        window.Show();
        ui.Opened.Clear();
        return window;
    }

    /// <summary>
    /// Compares the Text property of every visual by reflection. When nothing matches, it throws
    /// with each visual's type and text, so a failure shows what the box actually contained.
    /// </summary>
    private static bool Shows(Window window, string text) =>
        window.GetVisualDescendants().Any(v => Equals(v.GetType().GetProperty("Text")?.GetValue(v), text))
        ? true : throw new Xunit.Sdk.XunitException(string.Join("\n", window.GetVisualDescendants().Select(v => v.GetType().Name + " " + v.GetType().GetProperty("Text")?.GetValue(v))));

    private static string Log() =>
        string.Concat(Directory.GetFiles(PathExtensions.LogsPath).Select(file =>
        {
            // FileShare.ReadWrite lets a log file be read while another handle still has it open
            // for writing.
            using var stream = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            return new StreamReader(stream).ReadToEnd();
        }));

    /// <summary>
    /// Returns the given folder whatever provider and start path it is passed.
    /// </summary>
    private sealed class PickedFolder(string folder) : IShowOpenFolderDialog
    {
        public Task<string?> Show(IStorageProvider storageProvider, string initialPath) => Task.FromResult<string?>(folder);
    }

    /// <summary>
    /// Returns the given file and keeps the filter from the last call so it can be checked.
    /// </summary>
    private sealed class PickedFile(string file) : IShowOpenFileDialog
    {
        public FilePickerFileType? Filter { get; private set; }

        public Task<string> Show(IStorageProvider storageProvider, FilePickerFileType fileType)
        {
            Filter = fileType;
            return Task.FromResult(file);
        }
    }
}
