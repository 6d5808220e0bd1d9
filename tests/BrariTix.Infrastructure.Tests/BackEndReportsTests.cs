/*
 * What the back end reports about the project, run through the program's kernel: the stand-ins publish on the bus and
 * MessageAdapter hands it to the tree and the Output pane. A POU whose declaration differs from its name, the build's
 * results on programs and links, a UART used twice and the libraries the library manager's tab attaches.
 */
using Application.Messages.MainPresenter;
using Avalonia.Headless.XUnit;
using BrariTix.Infrastructure.Adapters;
using BrariTix.Infrastructure.Adapters.Presenters;
using BrariTix.Infrastructure.Adapters.ViewModels.ProjectTree;
using BrariTix.Infrastructure.Details;
using BrariTix.Infrastructure.Details.Views;
using BrariTix.Infrastructure.Properties;
using Ninject;
using Xunit;

namespace BrariTix.Infrastructure.Tests;

public sealed class BackEndReportsTests
{
    /// <summary>
    /// Reuses ProjectTreeTests' walk over the tree's items, keeping the view models of type T.
    /// </summary>
    private static IEnumerable<T> All<T>(ProjectTreePresenter tree) => ProjectTreeTests.All<T>(tree.ViewModel.Items);

    /// <summary>
    /// Finds a context-menu entry by its exact header; Single throws if the header is missing or
    /// repeated.
    /// </summary>
    private static MenuItemViewModel Entry(PouComponentViewModel node, string header) => node.MenuItems.Single(item => item.Header == header);

    /// <summary>
    /// Enabled and Run go through the entry's command with the entry's own parameter, as a click on
    /// the menu would.
    /// </summary>
    private static bool Enabled(MenuItemViewModel entry) => entry.Command!.CanExecute(entry.CommandParameter);

    private static void Run(MenuItemViewModel entry) => entry.Command!.Execute(entry.CommandParameter);

    [AvaloniaFact]
    public async Task A_POU_declaring_another_name_is_flagged_until_a_sync_and_a_rename_in_the_tree_flags_it_again()
    {
        using var ui = new Ui();
        var tree = ui.Kernel.Get<ProjectTreePresenter>();
        // Program Cooler's text declares PROGRAM Chiller, so its name in the tree and in the file
        // differ from the start; the test waits for the warning before reading the node.
        await ProjectJobsTests.Opened(ui, ui.Kernel.Get<MainPresenter>(),
            Ui.ProjectJson("target=" + Guid.Empty, "program=Cooler", "text:Cooler=PROGRAM Chiller", "text:Cooler=END_PROGRAM"));
        await Ui.Until(() => All<ProgramViewModel>(tree).Any(p => p.IconMessage.IsWarning));
        var cooler = All<ProgramViewModel>(tree).Single();
        var fileAfterComponent = Entry(cooler, Resources.SyncComponentNameFromTreeMenuItem);
        var componentAfterFile = Entry(cooler, Resources.SyncComponentNameFromEditorMenuItem);
        // InstanceName follows the declaration in the file, while Name keeps the tree's "Cooler".
        Assert.Equal("Chiller", cooler.InstanceName);
        Assert.True(Enabled(fileAfterComponent) && Enabled(componentAfterFile));

        // Syncing from the tree rewrites the declaration to the tree's name, after which the names
        // agree and both entries are disabled.
        Run(fileAfterComponent);
        await Ui.Until(() => !cooler.IconMessage.IsWarning && cooler.InstanceName == "Cooler");
        Assert.False(Enabled(fileAfterComponent) || Enabled(componentAfterFile));

        // Renaming in the tree takes three steps: start editing, set EditableName, commit; the
        // tree then says "Fan" while the file still says Cooler, so the warning returns.
        tree.RenameComponentCommand.Execute(cooler);
        cooler.EditableName = "Fan";
        tree.CommitChangesCommand.Execute(cooler);
        await Ui.Until(() => cooler.IconMessage.IsWarning && cooler.Name == "Fan" && Enabled(componentAfterFile));
        // Syncing from the editor takes the name from the file and brings the tree's name back to
        // "Cooler".
        Run(componentAfterFile);
        await Ui.Until(() => !cooler.IconMessage.IsWarning && cooler.Name == "Cooler" && !Enabled(componentAfterFile));
    }

    [AvaloniaFact]
    public async Task A_build_marks_programs_with_errors_and_links_to_missing_programs_until_the_program_is_added()
    {
        using var ui = new Ui();
        var window = ui.Kernel.Get<MainWindow>();
        // The window is shown because the Output pane lines are read from it with
        // DeviceJobsTests.Lines.
        window.Show();
        var presenter = ui.Kernel.Get<MainPresenter>();
        var tree = ui.Kernel.Get<ProjectTreePresenter>();
        // Main holds "x := ;", an assignment without a value, so it fails to compile, and the link
        // Fast>Ghost names a program that is not in the project.
        await ProjectJobsTests.Opened(ui, presenter, Ui.ProjectJson("target=" + Guid.Empty, "program=Main", "text:Main=PROGRAM Main",
            "text:Main=x := ;", "text:Main=END_PROGRAM", "task=Fast", "link=Fast>Main", "link=Fast>Ghost"));
        // Building is started only once the presenter allows it, after the opened project has been
        // taken in.
        await Ui.Until(() => presenter.CanStartBuilding(null));

        await presenter.StartBuilding();
        await Ui.Until(() => All<ProgramLinkViewModel>(tree).Any(link => link.HasError) && All<ProgramViewModel>(tree).Single().NodeMessage.IsError);
        var ghost = All<ProgramLinkViewModel>(tree).Single(link => link.HasError);
        Assert.Equal(("Ghost", "task Fast links program Ghost, which is not in the project."), (ghost.Name, ghost.ErrorMessage));

        // A program added from the tree opens and closes as a program, so it compiles.
        var pou = All<PouViewModel>(tree).Single();
        // The first entry of the POU node's menu adds a child; the test waits for its
        // AddingViewModel placeholder, then names and commits it.
        Run(pou.MenuItems[0]);
        await Ui.Until(() => pou.Items.OfType<AddingViewModel>().Any());
        var adding = pou.Items.OfType<AddingViewModel>().Single();
        adding.EditableName = "Ghost";
        tree.CommitChangesCommand.Execute(adding);
        await Ui.Until(() => All<ProgramViewModel>(tree).Count() == 2 && presenter.CanStartBuilding(null));
        await presenter.StartBuilding();

        // The second build clears the link's error and reports Ghost compiled, while Main keeps
        // its error.
        await Ui.Until(() => !ghost.HasError && DeviceJobsTests.Lines(window).Contains("Program Ghost: compiled."));
        Assert.False(All<ProgramViewModel>(tree).Single(p => p.Name == "Ghost").NodeMessage.IsError);
        Assert.True(All<ProgramViewModel>(tree).Single(p => p.Name == "Main").NodeMessage.IsError);
    }

    [AvaloniaFact]
    public async Task Two_UARTs_are_flagged_until_a_removal_leaves_one()
    {
        using var ui = new Ui();
        var tree = ui.Kernel.Get<ProjectTreePresenter>();
        // A confirm view that answers Yes at once lets RemoveComponentCommand go ahead without a
        // dialog.
        tree.ConfirmActionView.Register(p => { p.HandleYes(); return Task.FromResult(p.ViewModel); });
        await ProjectJobsTests.Opened(ui, ui.Kernel.Get<MainPresenter>(), Ui.ProjectJson("target=" + Guid.Empty, "uart=Uart1", "uart=Uart2"));
        // Both UARTs carry an error while two are present; only the first one's title is checked.
        await Ui.Until(() => All<UartViewModel>(tree).Count(uart => uart.IconMessage.IsError) == 2);
        Assert.Equal(Resources.UartIsAlreadyInUse, All<UartViewModel>(tree).First().IconMessage.Title);

        tree.RemoveComponentCommand.Execute(All<UartViewModel>(tree).Single(uart => uart.Name == "Uart2"));

        await Ui.Until(() => All<UartViewModel>(tree).Count() == 1 && !All<UartViewModel>(tree).Single().IconMessage.IsError);
    }

    [AvaloniaFact]
    public async Task Saving_the_library_manager_reports_each_library_attached_detached_or_repeated()
    {
        using var ui = new Ui();
        var window = ui.Kernel.Get<MainWindow>();
        window.Show();
        ui.Opened.Clear();
        var tree = ui.Kernel.Get<ProjectTreePresenter>();
        var documents = ui.Kernel.Get<CustomDocumentDock>();
        await ProjectJobsTests.Opened(ui, ui.Kernel.Get<MainPresenter>(), Ui.ProjectJson("target=" + Guid.Empty, "library=Math", "library=Timers"));
        await Ui.Until(() => All<LibraryManagerViewModel>(tree).Any());

        tree.EditProjectComponentCommand.Execute(All<LibraryManagerViewModel>(tree).Single());
        (await ProjectJobsTests.Editor(window, "Math\nTimers")).Text = "Timers\nStrings\nTIMERS";
        ui.Kernel.Get<DockFactory>().CloseDockable(documents.VisibleDockables!.OfType<EditorModule.MessageSystem.TabDocument>().Single());
        // Closing the tab brings up a prompt to save, answered Yes.
        ProjectJobsTests.Answer(await ui.Window<Avalonia.Controls.Window>(), "Yes");

        await Ui.Until(() => DeviceJobsTests.Lines(window).Length == 3);
        // The repeat is reported first, then the attachment, then the detachment; TIMERS counts as
        // a repeat of Timers although the case differs.
        Assert.Equal(["Library TIMERS is attached already.", "Library Strings attached.", "Library Math detached."], DeviceJobsTests.Lines(window));
    }
}
