/*
 * The project jobs end to end: opening a project file rebuilds the tree from it, editing the tree
 * (and dropping a program between a task's links) changes the model and Save writes it, through the main window and tree presenters as the
 * composition root joins them with the back-end stand-ins.
 */
using Avalonia.Headless.XUnit;
using Application.Messages;
using BrariTix.Infrastructure.Adapters.Presenters;
using BrariTix.Infrastructure.Adapters.ViewModels;
using BrariTix.Infrastructure.Adapters.ViewModels.ProjectTree;
using BrariTix.Infrastructure.Details.Views;
using BrariTix.Infrastructure.Properties;
using BrariTix.Infrastructure.Settings;
using System.Collections.Immutable;
using Ninject;
using Xunit;
using Avalonia;
using Avalonia.Input;
using Avalonia.Xaml.Interactivity;
using Avalonia.Xaml.Interactions.DragAndDrop;
using Avalonia.Headless;
using Avalonia.Controls;
using Avalonia.VisualTree;
using BrariTix.Infrastructure.Adapters;
using BrariTix.Infrastructure.Details;
using EditorModule.MessageSystem;
using Application.Messages.MainPresenter;

namespace BrariTix.Infrastructure.Tests;

/// <summary>
/// Each test builds and disposes its own Ui, so kernels, windows and the Opened record aren't
/// shared between tests.
/// </summary>
public sealed class ProjectJobsTests
{
    /// <summary>
    /// Pre-order walk of the tree's view models: an item is yielded if it is a T, then the items of
    /// any container below it, so a task inside a task manager inside a device is found at any
    /// depth.
    /// </summary>
    private static IEnumerable<T> All<T>(IEnumerable<ViewModelBase> items) =>
        items.SelectMany(item => (item is T t ? [t] : Array.Empty<T>())
            .Concat(item is IComponentContainer c ? All<T>(c.Items) : []));

    /// <summary>
    /// Writes the content as Pump plus the project extension, then hands the path to the main
    /// presenter as a selected file. Callers then wait on the tree or on CanSaveProject instead of
    /// relying on Send having finished the work.
    /// </summary>
    internal static async Task<string> Opened(Ui ui, MainPresenter presenter, string content)
    {
        // A fresh folder per call means that opening the same content twice gives two distinct
        // files.
        var file = Path.Combine(Directory.CreateTempSubdirectory().FullName, "Pump" + PathExtensions.ProjectFileExtension);
        await File.WriteAllTextAsync(file, content);
        await presenter.Send(new ProjectFileSelected(file));
        return file;
    }

    /// <summary>The text box of the open tab's editor that shows the text.</summary>
    internal static async Task<TextBox> Editor(Window window, string text)
    {
        // Each poll forces a render tick, so a newly opened tab is laid out and templated and its
        // TextBox joins the visual tree.
        await Ui.Until(() =>
        {
            AvaloniaHeadlessPlatform.ForceRenderTimerTick();
            return window.GetVisualDescendants().OfType<TextBox>().Any(box => box.Text == text);
        });
        // Single throws if two editors show the same text, so callers must have only one matching
        // tab open.
        return window.GetVisualDescendants().OfType<TextBox>().Single(box => box.Text == text);
    }

    internal static void Answer(Window question, string answer)
    {
        // The button is found by a TextBlock inside it that holds the answer text, and its bound
        // command is run with its parameter instead of raising Click.
        var button = question.GetVisualDescendants().OfType<Button>().First(b => b.GetVisualDescendants().OfType<TextBlock>().Any(t => t.Text == answer));
        button.Command!.Execute(button.CommandParameter);
    }

    [AvaloniaFact]
    public async Task Opening_a_project_rebuilds_the_tree_from_its_model_and_once_only_and_draws_its_nodes()
    {
        using var ui = new Ui();
        var window = ui.Kernel.Get<MainWindow>();
        window.Show();
        var presenter = ui.Kernel.Get<MainPresenter>();
        var tree = ui.Kernel.Get<ProjectTreePresenter>();
        // Each argument is a key=value entry, and a>b pairs a parent with a child: program Main is
        // linked to task Fast, and slave Pump sits under master Fast.
        var project = Ui.ProjectJson("target=6f1c2b1e-3d7a-4c55-9a0e-0c1d2e3f4a51", "modification=m2", "program=Main", "function=Add", "task=Fast", "link=Fast>Main",
            "tcpMaster=Fast", "slave=Fast>Pump", "uart=Uart1", "tcpServer=Link1");

        // Opening the same content a second time must not add a second device or duplicate nodes,
        // which the Single checks below prove.
        await Opened(ui, presenter, project);
        await Opened(ui, presenter, project);

        // A program link and an enabled Save show that the model has been loaded into the tree.
        await Ui.Until(() => All<ProgramLinkViewModel>(tree.ViewModel.Items).Any() && presenter.CanSaveProject);
        Assert.Equal("PLC-100 with Ethernet", Assert.IsType<DeviceViewModel>(Assert.Single(tree.ViewModel.Items)).DisplayName);
        Assert.Equal(["Fast"], All<TaskViewModel>(tree.ViewModel.Items).Select(t => t.Name));
        // Order is applied because only the set of POU names is checked, not the tree's order.
        Assert.Equal(["Add", "Main"], All<PouComponentViewModel>(tree.ViewModel.Items).Select(p => p.Name).Order());
        Assert.Equal("Main", Assert.Single(All<ProgramLinkViewModel>(tree.ViewModel.Items)).Name);
        var communications = All<CommunicationViewModel>(tree.ViewModel.Items).Single();
        // The TCP master Fast, the UART and the TCP server each appear as one communication entry.
        Assert.Equal(["Fast", "Link1", "Uart1"], communications.Items.OfType<NewProjectTreeItemViewModel>().Select(c => c.Name).Order());
        Assert.Equal("Pump", Assert.Single(All<Adapters.ViewModels.ProjectTree.ModbusMaster.SlaveDeviceViewModel>(communications.Items)).Name);
        // The TCP server's block is looked up in the drawn visual tree, so this also checks its
        // template: the shown text and the text rendered by its original control must both be
        // Link1, with an icon and a non-empty context menu.
        await Ui.Until(() => window.GetVisualDescendants().OfType<Alta.Themes.Controls.EditableBlock>().Any(b => b.DataContext is TcpServerViewModel));
        var server = window.GetVisualDescendants().OfType<Alta.Themes.Controls.EditableBlock>().Single(b => b.DataContext is TcpServerViewModel);
        Assert.Equal(("Link1", "Link1"), (server.DisplayText, server.OriginalControl!.GetVisualDescendants().OfType<TextBlock>().Single().Text));
        Assert.NotNull(server.Image);
        server.ContextMenu!.Open(server);
        Assert.NotEmpty(server.ContextMenu.Items);
    }

    [AvaloniaFact]
    public async Task A_file_that_is_no_project_ends_in_a_message_and_leaves_save_off_or_the_open_project_as_it_was()
    {
        using var ui = new Ui();
        var window = ui.Kernel.Get<MainWindow>();
        window.Show();
        ui.Opened.Clear();
        var presenter = ui.Kernel.Get<MainPresenter>();

        // This content is not a project, so the open fails.
        await Opened(ui, presenter, "target=1");

        // CanOnCreateNewProject turning true again marks the failed open as finished before the
        // checks run.
        await Ui.Until(() => presenter.CanOnCreateNewProject(null));
        Assert.False(presenter.CanSaveProject);
        Assert.DoesNotContain("Pump", window.Title);

        // A valid project is opened first, so the next failure has an open project to leave
        // unchanged.
        await Opened(ui, presenter, Ui.ProjectJson("target=" + Guid.Empty, "task=Fast"));
        await Ui.Until(() => presenter.CanSaveProject);
        // This project's link entry lacks the task>program pair that the other projects use, and
        // the output must report the file as malformed.
        await Opened(ui, presenter, Ui.ProjectJson("target=" + Guid.Empty, "task=Slow", "link=Slow"));
        await Ui.Until(() => ui.Kernel.Get<OutputPresenter>().InlineCollection.OfType<Avalonia.Controls.Documents.Run>().Any(r => r.Text!.Contains("malformed")));
        await Ui.Until(() => presenter.CanOnOpenProject(null));
        // After the failed open, save and connection settings stay enabled, and the tree still
        // shows only task Fast from the first project.
        Assert.True(presenter.CanSaveProject && presenter.CanOnEditConnectionSettings(null));
        Assert.Equal("Fast", Assert.Single(All<TaskViewModel>(ui.Kernel.Get<ProjectTreePresenter>().ViewModel.Items)).Name);
    }

    [AvaloniaFact]
    public async Task Dropping_a_linked_program_higher_in_its_task_reorders_the_links_and_unlinking_closes_the_gap()
    {
        using var ui = new Ui();
        var presenter = ui.Kernel.Get<MainPresenter>();
        var tree = ui.Kernel.Get<ProjectTreePresenter>();
        // Answers every removal confirmation with Yes at once, so no dialog window is needed.
        tree.ConfirmActionView.Register(p => { p.HandleYes(); return Task.FromResult(p.ViewModel); });
        // Links are given as Main, Idle, Spare, so their orders start as 0Main 1Idle 2Spare.
        var file = await Opened(ui, presenter, Ui.ProjectJson("target=" + Guid.Empty, "program=Main", "program=Spare", "program=Idle", "task=Fast",
            "link=Fast>Main", "link=Fast>Idle", "link=Fast>Spare"));
        await Ui.Until(() => All<ProgramLinkViewModel>(tree.ViewModel.Items).Count() == 3);
        var task = All<TaskViewModel>(tree.ViewModel.Items).Single();
        // Order and name are joined for each link, in tree order, for example 0Main.
        string Links() => string.Join(" ", task.Items.OfType<ProgramLinkViewModel>().Select(l => l.Order + l.Name));

        // Spare is already linked, so dropping its program at position 0 moves the link to the
        // front and shifts Main and Idle down one, keeping three links.
        tree.OnProjectTreeItemDroppedOnPosition(All<ProgramViewModel>(tree.ViewModel.Items).Single(p => p.Name == "Spare"), task, 0);
        await Ui.Until(() => Links() == "0Spare 1Main 2Idle");
        // Removes the first link, Spare; the others renumber from 0, and the program loses its
        // linked flag.
        tree.RemoveComponentCommand.Execute(task.Items.OfType<ProgramLinkViewModel>().First());
        await Ui.Until(() => Links() == "0Main 1Idle" && !All<ProgramViewModel>(tree.ViewModel.Items).Single(p => p.Name == "Spare").IsLinkedToTask);

        await presenter.OnSaveProject();
        // Matches the serialized link array as written: newline breaks, a four-space indent, Main
        // then Idle, with Spare gone.
        await Ui.Until(() => File.ReadAllText(file).Contains("\"Fast>Main\",\n    \"Fast>Idle\""));
    }

    [AvaloniaFact]
    public async Task Editing_a_component_opens_its_tab_and_closing_it_drops_or_saves_the_text_into_the_project()
    {
        using var ui = new Ui();
        var window = ui.Kernel.Get<MainWindow>();
        window.Show();
        ui.Opened.Clear();
        var presenter = ui.Kernel.Get<MainPresenter>();
        var tree = ui.Kernel.Get<ProjectTreePresenter>();
        var documents = ui.Kernel.Get<CustomDocumentDock>();
        var file = await Opened(ui, presenter, Ui.ProjectJson("target=" + Guid.Empty, "program=Main", "text:Main=PROGRAM Main"));
        await Ui.Until(() => All<ProgramViewModel>(tree.ViewModel.Items).Any());

        // No drops the tab's changes (rolled back to the model's text); Yes saves them into the model.
        foreach (var answer in new[] { "No", "Yes" })
        {
            // In the No round the model keeps the original text, so the tab reopens on PROGRAM
            // Main and the Editor lookup finds it again in the Yes round.
            tree.EditProjectComponentCommand.Execute(All<ProgramViewModel>(tree.ViewModel.Items).Single());
            await Ui.Until(() => documents.VisibleDockables?.OfType<TabDocument>().Any() == true);
            var tab = documents.VisibleDockables!.OfType<TabDocument>().Single();
            (await Editor(window, "PROGRAM Main")).Text = "PROGRAM Main\nx := 1;";
            // Typing marks the tab as modified, which the star in its title shows.
            Assert.Equal("Main*", tab.Title);
            // Closing a modified tab asks first, and the tab stays open until the question is
            // answered.
            ui.Kernel.Get<DockFactory>().CloseDockable(tab);
            var question = await ui.Window<Window>();
            Assert.Contains(tab, documents.VisibleDockables!);
            Answer(question, answer);

            // Only Yes pushes the text into the model, so only then does the project title end
            // with a star; either way, the closed tab is no longer modified.
            await Ui.Until(() => !documents.VisibleDockables!.Contains(tab) && presenter.ViewModel.Title.EndsWith('*') == (answer == "Yes"));
            Assert.False(tab.IsModified());
        }
        // Only the Yes round's text reached the model, so saving writes it to the file.
        await presenter.OnSaveProject();
        await Ui.Until(() => File.ReadAllText(file).Contains("x := 1;"));
    }

    [AvaloniaFact]
    public async Task Closing_the_window_with_a_modified_project_keeps_it_open_and_asks_to_save_it()
    {
        using var ui = new Ui();
        var window = ui.Kernel.Get<MainWindow>();
        window.Show();
        var presenter = ui.Kernel.Get<MainPresenter>();
        var tree = ui.Kernel.Get<ProjectTreePresenter>();
        await Opened(ui, presenter, Ui.ProjectJson("target=" + Guid.Empty, "program=Main"));
        await Ui.Until(() => All<ProgramViewModel>(tree.ViewModel.Items).Any());
        var program = All<ProgramViewModel>(tree.ViewModel.Items).Single();
        // A committed rename modifies the project, which the star in the title shows.
        program.EditableName = "Pump";
        tree.CommitChangesCommand.Execute(program);
        await Ui.Until(() => presenter.ViewModel.Title.EndsWith('*'));
        // Cleared so that the record holds only windows opened from the close on.
        ui.Opened.Clear();

        window.Close();

        // Answering would end the program, which the headless platform cannot; Ui closes the question unanswered.
        Assert.Contains((await ui.Window<Window>()).GetVisualDescendants().OfType<TextBox>(), t => t.Text == Resources.SaveChangesMessageBoxMessage);
        // The main window stays shown while the save question is open.
        Assert.True(window.IsVisible);
    }

    [AvaloniaFact]
    public async Task Opening_another_project_over_unsaved_changes_asks_first_and_no_answer_keeps_the_open_one()
    {
        using var ui = new Ui();
        var presenter = ui.Kernel.Get<MainPresenter>();
        // The answers come in turn: null for the first question, false for the second.
        var answers = new Queue<bool?>([null, false]);
        // The message view is answered from the queue, and each question takes one answer.
        presenter.MessageView.Register(_ => Task.FromResult(answers.Dequeue()));
        var tree = ui.Kernel.Get<ProjectTreePresenter>();
        var file = await Opened(ui, presenter, Ui.ProjectJson("target=" + Guid.Empty, "program=Main"));
        await Ui.Until(() => All<ProgramViewModel>(tree.ViewModel.Items).Any() && presenter.CanSaveProject);
        tree.ConfirmActionView.Register(p => { p.HandleYes(); return Task.FromResult(p.ViewModel); });
        // Removing the only program modifies the project, so the next open asks about unsaved
        // changes.
        tree.RemoveComponentCommand.Execute(All<ProgramViewModel>(tree.ViewModel.Items).Single());
        await Ui.Until(() => presenter.ViewModel.Title.EndsWith('*'));

        await Opened(ui, presenter, Ui.ProjectJson("target=" + Guid.Empty, "task=Fast"));
        // One answer left means exactly one question was asked; the null answer keeps the open
        // project, so no task from the new file appears.
        await Ui.Until(() => answers.Count == 1 && presenter.CanOnOpenProject(null));
        Assert.False(All<TaskViewModel>(tree.ViewModel.Items).Any());
        // The second attempt takes the false answer and opens the new project without saving the
        // first.
        await Opened(ui, presenter, Ui.ProjectJson("target=" + Guid.Empty, "task=Fast"));

        await Ui.Until(() => All<TaskViewModel>(tree.ViewModel.Items).Any());
        // The removal was never saved, so the first file still holds program Main.
        Assert.Contains("Main", File.ReadAllText(file));
    }

    [AvaloniaFact]
    public async Task Opening_another_project_closes_the_open_projects_tabs()
    {
        using var ui = new Ui();
        var presenter = ui.Kernel.Get<MainPresenter>();
        var tree = ui.Kernel.Get<ProjectTreePresenter>();
        var documents = ui.Kernel.Get<CustomDocumentDock>();
        await Opened(ui, presenter, Ui.ProjectJson("target=" + Guid.Empty, "program=Main", "text:Main=PROGRAM Main"));
        await Ui.Until(() => All<ProgramViewModel>(tree.ViewModel.Items).Any());
        // Opens an unmodified tab, which the next open closes without asking.
        tree.EditProjectComponentCommand.Execute(All<ProgramViewModel>(tree.ViewModel.Items).Single());
        await Ui.Until(() => documents.VisibleDockables?.OfType<TabDocument>().Any() == true);

        var beta = Ui.ProjectJson("target=" + Guid.Empty, "program=Heater");
        var file = await Opened(ui, presenter, beta);

        await Ui.Until(() => All<ProgramViewModel>(tree.ViewModel.Items).Any(p => p.Name == "Heater") && presenter.CanSaveProject);
        Assert.Empty(documents.VisibleDockables!.OfType<TabDocument>());
        // Opening leaves the new file exactly as written.
        Assert.Equal(beta, File.ReadAllText(file));
    }

    [AvaloniaFact]
    public async Task Opening_another_project_over_a_modified_tab_offers_it_for_saving_and_yes_keeps_the_edit_in_the_open_project()
    {
        using var ui = new Ui();
        var window = ui.Kernel.Get<MainWindow>();
        window.Show();
        var presenter = ui.Kernel.Get<MainPresenter>();
        var tree = ui.Kernel.Get<ProjectTreePresenter>();
        var documents = ui.Kernel.Get<CustomDocumentDock>();
        var plant = await Opened(ui, presenter, Ui.ProjectJson("target=" + Guid.Empty, "program=Main", "text:Main=PROGRAM Main"));
        await Ui.Until(() => All<ProgramViewModel>(tree.ViewModel.Items).Any());
        tree.EditProjectComponentCommand.Execute(All<ProgramViewModel>(tree.ViewModel.Items).Single());
        (await Editor(window, "PROGRAM Main")).Text = "PROGRAM Main\nx := 1;";
        // Splitting moves the tab into a nested document dock, so the next open must also close
        // tabs outside the top dock's visible list.
        ui.Kernel.Get<DockFactory>().NewHorizontalDocumentDock(documents.VisibleDockables!.OfType<TabDocument>().Single()); // the tab menu's split

        var beta = Ui.ProjectJson("target=" + Guid.Empty, "program=Heater");
        // Cleared before each question so that the record starts empty for it.
        ui.Opened.Clear();
        var file = await Opened(ui, presenter, beta);
        // Two questions come in turn and both are answered Yes; together they put the tab's text
        // into the model and save the first project, as the check on plant shows.
        Answer(await ui.Window<Window>(), "Yes");
        ui.Opened.Clear();
        Answer(await ui.Window<Window>(), "Yes");

        await Ui.Until(() => All<ProgramViewModel>(tree.ViewModel.Items).Any(p => p.Name == "Heater") && presenter.CanSaveProject);
        // The split-off tab is closed as well.
        Assert.Empty(documents.GetAllDocuments());
        Assert.Contains("x := 1;", File.ReadAllText(plant));
        Assert.Equal(beta, File.ReadAllText(file));
    }

    [AvaloniaFact]
    public async Task Dropping_a_program_between_a_tasks_links_links_it_there_and_save_keeps_the_order()
    {
        using var ui = new Ui();
        var window = ui.Kernel.Get<MainWindow>();
        window.Show();
        var presenter = ui.Kernel.Get<MainPresenter>();
        var tree = ui.Kernel.Get<ProjectTreePresenter>();
        var file = await Opened(ui, presenter, Ui.ProjectJson("target=" + Guid.Empty, "program=Main", "program=Spare", "program=Extra",
            "task=Fast", "link=Fast>Main", "link=Fast>Spare"));
        // Two links and an enabled Save mark the loaded project.
        await Ui.Until(() => All<ProgramLinkViewModel>(tree.ViewModel.Items).Count() == 2 && presenter.CanSaveProject);
        // Waits until Spare's row has been realized as a tree view item.
        await Ui.Until(() => window.GetVisualDescendants().OfType<Avalonia.Controls.TreeViewItem>().Any(i => i.DataContext is ProgramLinkViewModel { Name: "Spare" }));

        window.CaptureRenderedFrame(); // lays out and renders the tree, so the handler's hit test finds the row
        var view = window.GetVisualDescendants().OfType<Details.Views.Controls.ProjectTree>().Single();
        var spare = view.GetVisualDescendants().OfType<Avalonia.Controls.TreeViewItem>().Single(i => i.DataContext is ProgramLinkViewModel { Name: "Spare" });
        var extra = All<ProgramViewModel>(tree.ViewModel.Items).Single(p => p.Name == "Extra");
        var data = new DataTransfer();
        // The drag data carries the Extra view model under the in-process format that the context
        // drop behavior looks for.
        data.Add(DataTransferItem.Create(DataFormat.CreateInProcessFormat<object>(ContextDropBehaviorBase.ContextDataTransferFormat.Identifier), extra));
        // A quarter of the row's height from its top lies in the upper half of Spare's row.
        var upperHalfOfSpare = spare.TranslatePoint(new Point(spare.Bounds.Width / 2, spare.Bounds.Height / 4), view)!.Value;
        var drop = new DragEventArgs(DragDrop.DropEvent, data, view, upperHalfOfSpare, KeyModifiers.None) { DragEffects = DragDropEffects.Move, Source = view };
        var handler = Interaction.GetBehaviors(view).OfType<ContextDropBehavior>().Single().Handler!;
        var lowerHalfOfSpare = spare.TranslatePoint(new Point(spare.Bounds.Width / 2, spare.Bounds.Height * 3 / 4), view)!.Value;
        // A drag over the lower half must also validate before the drop is executed.
        Assert.True(handler.Validate(view, new DragEventArgs(DragDrop.DragOverEvent, data, view, lowerHalfOfSpare, KeyModifiers.None) { DragEffects = DragDropEffects.Move, Source = view }, null, tree, null));

        Assert.True(handler.Execute(view, drop, null, tree, null)); // the pointer moved up on the same row: the item goes above it

        // Names of the link rows as drawn, in visual order.
        IEnumerable<string> shownLinks() => view.GetVisualDescendants().OfType<Avalonia.Controls.TreeViewItem>()
            .Select(i => i.DataContext).OfType<ProgramLinkViewModel>().Select(l => l.Name);
        await Ui.Until(() => shownLinks().Count() == 3);
        // Extra lands between Main and Spare.
        Assert.Equal(["Main", "Extra", "Spare"], shownLinks());
        await presenter.OnSaveProject();
        // Waits for the star to leave the title, that is, for the save to finish.
        await Ui.Until(() => !presenter.ViewModel.Title.EndsWith('*'));
        // Reads the saved file as a map from keys to string lists, so the link order can be
        // compared as a list.
        var saved = System.Text.Json.JsonSerializer.Deserialize<Dictionary<string, List<string>>>(File.ReadAllText(file))!;
        Assert.Equal(["Fast>Main", "Fast>Extra", "Fast>Spare"], saved["link"]);
    }

    [AvaloniaFact]
    public async Task The_tree_items_edit_on_enter_or_double_click_rename_on_f2_and_remove_on_delete()
    {
        using var ui = new Ui();
        var window = ui.Kernel.Get<MainWindow>();
        window.Show();
        var tree = ui.Kernel.Get<ProjectTreePresenter>();
        var documents = ui.Kernel.Get<CustomDocumentDock>();
        await Opened(ui, ui.Kernel.Get<MainPresenter>(), Ui.ProjectJson("target=" + Guid.Empty, "program=Main", "function=Add"));
        // Finds the drawn tree item of a POU component by name, or null before it is realized.
        Details.Views.Controls.EditableTreeViewItem? Item(string name) => window.GetVisualDescendants()
            .OfType<Details.Views.Controls.EditableTreeViewItem>().FirstOrDefault(i => (i.DataContext as PouComponentViewModel)?.Name == name);
        // Raises a key-down event directly on the named item.
        void Press(string name, Key key) => Item(name)!.RaiseEvent(new KeyEventArgs { RoutedEvent = InputElement.KeyDownEvent, Key = key });
        bool Shown(string title) => documents.VisibleDockables?.Any(tab => tab.Title == title) == true;
        await Ui.Until(() => Item("Add") is not null);

        Press("Main", Key.Enter);
        await Ui.Until(() => Shown("Main"));
        // Renders a frame so that Add's block has bounds for the click point.
        window.CaptureRenderedFrame();
        var block = Item("Add")!.GetVisualDescendants().OfType<Alta.Themes.Controls.EditableBlock>().First();
        var point = block.TranslatePoint(new Point(block.Bounds.Width / 2, block.Bounds.Height / 2), window)!.Value;
        // Two press-and-release pairs at the same spot make the double click.
        for (var click = 0; click < 2; click++)
        {
            window.MouseDown(point, MouseButton.Left);
            window.MouseUp(point, MouseButton.Left);
        }
        await Ui.Until(() => Shown("Add"));
        Press("Main", Key.F2);
        // F2 starts rename in place on Main.
        Assert.True(All<ProgramViewModel>(tree.ViewModel.Items).Single().IsEditing);
        // Cleared so that the record holds only the removal dialog.
        ui.Opened.Clear();
        Press("Add", Key.Delete);

        // Delete on Add opens the confirmation with the component's name in its text.
        Ui.Find<TextBlock>(await ui.Window<Window>(), t => t.Text == "Remove the component 'Add'?");
    }

    [AvaloniaFact]
    public async Task A_removed_task_closes_its_modified_tab_without_asking()
    {
        using var ui = new Ui();
        var window = ui.Kernel.Get<MainWindow>();
        window.Show();
        var tree = ui.Kernel.Get<ProjectTreePresenter>();
        var documents = ui.Kernel.Get<CustomDocumentDock>();
        await Opened(ui, ui.Kernel.Get<MainPresenter>(), Ui.ProjectJson("target=" + Guid.Empty, "task=Fast", "text:Fast=Every 10 ms"));
        await Ui.Until(() => All<TaskViewModel>(tree.ViewModel.Items).Any());
        var task = All<TaskViewModel>(tree.ViewModel.Items).Single();
        tree.EditProjectComponentCommand.Execute(task);
        (await Editor(window, "Every 10 ms")).Text = "Every 20 ms";
        var tab = documents.VisibleDockables!.OfType<TabDocument>().Single();
        // The tab holds unsaved text before the task is removed.
        Assert.True(tab.IsModified());
        ui.Opened.Clear();

        tree.RemoveComponentCommand.Execute(task);
        var dialog = await ui.Window<Window>();
        // Confirms the removal in the dialog.
        Ui.Find<Button>(dialog, b => Equals(b.Content, "Yes")).RaiseEvent(new Avalonia.Interactivity.RoutedEventArgs(Button.ClickEvent));

        await Ui.Until(() => !documents.VisibleDockables!.Contains(tab));
        // The removal dialog is the only window opened, so no save question came for the modified
        // tab.
        Assert.Equal([dialog], ui.Opened);
    }
}
