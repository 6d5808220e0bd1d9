/*
 * The project tree's jobs, run through the presenter as the composition root joins it with the
 * back-end stand-ins (its dialogs answered as the tree view's window shows them), and the rules of the name validator and the instance-name generator.
 */
using Application.Messages.ProjectTree;
using Avalonia.Headless.XUnit;
using Avalonia.Threading;
using BrariTix.Infrastructure.Adapters;
using BrariTix.Infrastructure.Adapters.Messages.ProjectTree;
using BrariTix.Infrastructure.Adapters.Presenters;
using BrariTix.Infrastructure.Adapters.Validators;
using BrariTix.Infrastructure.Adapters.ViewModels;
using BrariTix.Infrastructure.Adapters.ViewModels.ProjectTree;
using BrariTix.Infrastructure.Adapters.ViewModels.ProjectTree.ModbusMaster;
using FunctionalProgramming;
using System.Collections.Immutable;
using Ninject;
using UniformResourceName;
using Avalonia.Headless;
using Avalonia.VisualTree;
using Avalonia.Controls;
using Xunit;

namespace BrariTix.Infrastructure.Tests;

public sealed class ProjectTreeTests
{
    /// <summary>
    /// New ids each test run, shared by both test classes; the messages in Project name each part's
    /// parent by one of them.
    /// </summary>
    internal static readonly Guid Device = Guid.NewGuid(), TaskManager = Guid.NewGuid(), Task1 = Guid.NewGuid(),
        Pou = Guid.NewGuid(), Program1 = Guid.NewGuid(), Function1 = Guid.NewGuid();

    /// <summary>
    /// A URN in the plugin namespace with the given specific string.
    /// </summary>
    internal static Urn PluginUrn(string nss) => new(new Nid("plugin"), nss);

    /// <summary>A project with a device, its task manager with one task, and a POU folder with a program and a function.</summary>
    internal static async Task<ProjectTreePresenter> Project(IKernel kernel)
    {
        // Messages go in order: the device, its task manager and task, the POU folder, then its
        // two components; where a message takes a parent, it names one by an id sent before it.
        var tree = kernel.Get<ProjectTreePresenter>();
        await tree.Send(new AddDeviceToTree(Device, "Plc", "Model 1", PluginUrn("device"), PluginUrn("connection_settings"), Guid.NewGuid()));
        await tree.Send(new AddTaskManagerToTree(TaskManager, "Tasks", [new ConnectableComponent("Task", PluginUrn("task"))], PluginUrn("task_manager"), Device));
        await tree.Send(new AddTaskToTree(Task1, "Fast", "Task", PluginUrn("task"), TaskManager));
        await tree.Send(new AddPouToTree(Pou, Device, "POU", [new ConnectableComponent("Program", PluginUrn("program"))]));
        await tree.Send(new AddPouComponentToTree(Program1, "Main", "Program", PluginUrn("program"), PouType.Program, "Main"));
        await tree.Send(new AddPouComponentToTree(Function1, "Add", "Function", PluginUrn("function"), PouType.Function, "Add"));
        // Runs the posted UI work so the tree is complete when the caller gets it.
        await Settle();
        return tree;
    }

    /// <summary>
    /// Twenty rounds of running queued UI-thread jobs and then yielding 5 ms, so work posted from a
    /// job or after a delay gets its turn; it waits a fixed span of at least 100 ms and checks no
    /// condition.
    /// </summary>
    internal static async Task Settle()
    {
        for (var i = 0; i < 20; i++)
        {
            Dispatcher.UIThread.RunJobs();
            await Task.Delay(5);
        }
    }

    /// <summary>
    /// First match in the walk's pre-order; throws if nothing matches.
    /// </summary>
    private static T Node<T>(ProjectTreePresenter tree, Func<T, bool> predicate) => All<T>(tree.ViewModel.Items).First(predicate);

    /// <summary>
    /// Yields each T in pre-order: a node before the items of any container below it.
    /// </summary>
    internal static IEnumerable<T> All<T>(IEnumerable<ViewModelBase> items) =>
        items.SelectMany(item => (item is T t ? [t] : Array.Empty<T>())
            .Concat(item is IComponentContainer c ? All<T>(c.Items) : []));

    [AvaloniaFact]
    public async Task The_tree_shows_the_device_with_its_parts_sorted()
    {
        using var kernel = Ui.CreateKernel();
        var tree = await Project(kernel);

        var device = Assert.IsType<DeviceViewModel>(Assert.Single(tree.ViewModel.Items));
        // The library manager isn't a NewProjectTreeItemViewModel, so its name is read through its
        // own type; the expected order puts POU before Tasks and the library manager last.
        Assert.Equal(["POU", "Tasks", "Library manager"], device.Items.Select(i => i is LibraryManagerViewModel l ? l.Name : ((NewProjectTreeItemViewModel)i).Name));
        // Add comes before Main, although Main was added first.
        Assert.Equal(["Add", "Main"], Node<PouViewModel>(tree, _ => true).Items.Cast<PouComponentViewModel>().Select(p => p.Name));
        Assert.Equal("Fast", Assert.IsType<TaskViewModel>(Assert.Single(Node<TaskManagerViewModel>(tree, _ => true).Items)).Name);
    }
    [AvaloniaFact]
    public async Task Rename_in_place_refuses_bad_names_restores_on_escape_and_commits_on_enter_with_the_links()
    {
        using var ui = new Ui();
        var tree = ui.Kernel.Get<ProjectTreePresenter>();
        await ProjectJobsTests.Opened(ui, ui.Kernel.Get<MainPresenter>(),
            Ui.ProjectJson("target=" + Guid.Empty, "program=Main", "function=Add", "task=Fast", "link=Fast>Main"));
        await Ui.Until(() => All<ProgramLinkViewModel>(tree.ViewModel.Items).Any());
        var main = Node<ProgramViewModel>(tree, _ => true);

        // Main starts in edit mode, and committing the name of another component, Add, is refused
        // with the duplicate-name message.
        tree.RenameComponentCommand.Execute(main);
        Assert.True(main.IsEditing);
        main.EditableName = "Add";
        Assert.False(tree.CommitChangesCommand.CanExecute(main));
        Assert.Equal("A component with this name already exists", tree.Validation(main)!.ErrorMessage);
        // Cancel puts the old name back in the edit box and leaves edit mode.
        tree.CancelChangesCommand.Execute(main);
        await Settle();
        Assert.Equal(("Main", false), (main.EditableName, main.IsEditing));

        tree.RenameComponentCommand.Execute(main);
        main.EditableName = "Motor";
        // A valid rename changes the program's name, its instance name and its link under task
        // Fast together.
        tree.CommitChangesCommand.Execute(main);
        await Ui.Until(() => !main.IsEditing);
        Assert.Equal(("Motor", "Motor", "Motor"), (main.Name, main.InstanceName, Node<ProgramLinkViewModel>(tree, _ => true).Name));
    }

    [AvaloniaFact]
    public async Task Adding_from_a_container_menu_opens_a_placeholder_with_a_free_name_commits_it_and_save_writes_it()
    {
        using var ui = new Ui();
        var tree = ui.Kernel.Get<ProjectTreePresenter>();
        var presenter = ui.Kernel.Get<MainPresenter>();
        var file = await ProjectJobsTests.Opened(ui, presenter, Ui.ProjectJson("target=" + Guid.Empty, "task=Fast"));
        await Ui.Until(() => All<TaskViewModel>(tree.ViewModel.Items).Any() && presenter.CanSaveProject);
        var taskManager = Node<TaskManagerViewModel>(tree, _ => true);

        // The first entry of the task manager's menu adds a task.
        taskManager.MenuItems[0].Command!.Execute(taskManager.MenuItems[0].CommandParameter);
        await Settle();
        // The placeholder goes first among the task manager's items, open for editing with the
        // lowest free Task_n name, since Fast takes no number.
        var adding = Assert.IsType<AddingViewModel>(taskManager.Items[0]);
        Assert.Equal(("Task_1", true), (adding.EditableName, adding.IsEditing));

        tree.CommitChangesCommand.Execute(adding);
        // Committing turns the placeholder into a task and modifies the project.
        await Ui.Until(() => presenter.ViewModel.Title.EndsWith('*') && taskManager.Items.All(i => i is TaskViewModel));
        Assert.Equal(["Fast", "Task_1"], taskManager.Items.Cast<TaskViewModel>().Select(t => t.Name));
        await presenter.OnSaveProject();
        // Save writes both tasks in tree order, in the file's newline and four-space layout.
        await Ui.Until(() => File.ReadAllText(file).Contains("\"task\": [\n    \"Fast\",\n    \"Task_1\""));
    }

    /// <summary>The tree in a window, as the program shows it: its dialogs are joined to that window.</summary>
    private static async Task<Window> Shown(Ui ui, ProjectTreePresenter tree)
    {
        // Waits until this window is the only one recorded, then returns it.
        new Window { Content = new Details.Views.ProjectTreeView { DataContext = tree } }.Show();
        await Ui.Until(() => ui.Opened.Count == 1);
        return ui.Opened[0];
    }

    /// <summary>The dialog the tree shows over its window.</summary>
    private static async Task<Window> Dialog(Ui ui)
    {
        // The dialog is the second window recorded, after the tree's own.
        await Ui.Until(() => ui.Opened.Count == 2);
        return ui.Opened[1];
    }

    private static void Click(Window dialog, string text) =>
        Ui.Find<Button>(dialog, b => Equals(b.Content, text)).RaiseEvent(new Avalonia.Interactivity.RoutedEventArgs(Button.ClickEvent));

    [AvaloniaFact]
    public async Task Remove_asks_in_the_dialog_and_after_dont_ask_again_removes_the_next_of_its_kind_at_once()
    {
        using var ui = new Ui();
        var tree = await Project(ui.Kernel);
        await Shown(ui, tree);
        // A second function, so that after the first removal one of the same kind is left.
        await tree.Send(new AddPouComponentToTree(Guid.NewGuid(), "Sub", "Function", PluginUrn("function"), PouType.Function, "Sub"));
        var pou = Node<PouViewModel>(tree, _ => true);

        // The device itself can't be removed.
        Assert.False(tree.RemoveComponentCommand.CanExecute(Node<DeviceViewModel>(tree, _ => true)));
        ui.Kernel.Get<MainPresenter>(); // joins the adapter that hands the back end's removal to the tree
        tree.RemoveComponentCommand.Execute(Node<FunctionViewModel>(tree, f => f.Name == "Add"));
        var dialog = await Dialog(ui);
        Ui.Find<TextBlock>(dialog, t => t.Text == "Remove the component 'Add'?");
        // Ticks the dialog's check box, the don't-ask-again option named in the test.
        Ui.Find<CheckBox>(dialog, _ => true).IsChecked = true;
        Click(dialog, "Yes");
        await Ui.Until(() => pou.Items.OfType<FunctionViewModel>().Select(f => f.Name).SequenceEqual(["Sub"]));
        // The next function is removed without a dialog.
        tree.RemoveComponentCommand.Execute(Node<FunctionViewModel>(tree, _ => true));
        await Ui.Until(() => !pou.Items.OfType<FunctionViewModel>().Any());

        // Still two windows recorded and the first dialog hidden: no second dialog was opened.
        Assert.Equal((2, false), (ui.Opened.Count, dialog.IsVisible));
    }

    [AvaloniaFact]
    public async Task Programs_chosen_in_the_dialog_are_linked_reordered_and_marked_in_error()
    {
        using var ui = new Ui();
        var tree = await Project(ui.Kernel);
        await Shown(ui, tree);
        var task = Node<TaskViewModel>(tree, _ => true);

        tree.AddProgramLinkToTask.Execute(task);
        var dialog = await Dialog(ui);
        var programs = Ui.Find<ListBox>(dialog, _ => true);
        // Chooses program Main among the dialog's rows, which are the link-adding view models, not
        // the tree's.
        programs.SelectedItems!.Add(programs.Items.Cast<Adapters.ViewModels.ProgramLinkAdding.ProgramViewModel>().Single(r => r.Name == "Main"));
        Click(dialog, "OK");
        await Ui.Until(() => task.Items.Count == 1);
        // Later changes arrive as messages: a second link, Add, then an order update and an error
        // for the task's links.
        await tree.Send(new LinkProgramToTask(Task1, "Add", 1));
        await tree.Send(new UpdateProgramLinkOrder(Task1, "Main", 0, 2));
        await tree.Send(new UpdateProgramLinkError(Task1, 2, "Missing", "Error", "Main", [.. "<svg xmlns=\"http://www.w3.org/2000/svg\"/>"u8]));
        await Settle();

        // After the order update Main comes after Add, and the error lands on Main's link.
        Assert.Equal(["Add", "Main"], task.Items.Cast<ProgramLinkViewModel>().Select(l => l.Name));
        // The program is flagged as linked once a link to it exists.
        Assert.True(Node<ProgramViewModel>(tree, _ => true).IsLinkedToTask);
        Assert.True(((ProgramLinkViewModel)task.Items[1]).HasError);
    }

    [AvaloniaFact]
    public async Task Edit_opens_the_component_library_manager_and_connection_settings_tabs()
    {
        using var ui = new Ui();
        ui.Kernel.Get<Details.Views.MainWindow>().Show();
        var tree = ui.Kernel.Get<ProjectTreePresenter>();
        var documents = ui.Kernel.Get<CustomDocumentDock>();
        await ProjectJobsTests.Opened(ui, ui.Kernel.Get<MainPresenter>(), Ui.ProjectJson("target=" + Guid.Empty, "program=Main"));
        await Ui.Until(() => All<ProgramViewModel>(tree.ViewModel.Items).Any());

        // Editing a program, the library manager and the device's connection settings opens one
        // tab each.
        tree.EditProjectComponentCommand.Execute(Node<ProgramViewModel>(tree, _ => true));
        tree.EditProjectComponentCommand.Execute(Node<LibraryManagerViewModel>(tree, _ => true));
        tree.EditDeviceConnectionSettingsCommand.Execute(Node<DeviceViewModel>(tree, _ => true));

        await Ui.Until(() => documents.VisibleDockables?.Count == 3);
        // Titles are sorted because only the set of tabs is checked.
        Assert.Equal(["Connection settings", "Library manager", "Main"], documents.VisibleDockables!.Select(tab => tab.Title).Order());
    }

    [AvaloniaFact]
    public async Task Online_mode_disables_editing_and_shows_task_state_and_unavailable_components()
    {
        using var kernel = Ui.CreateKernel();
        var tree = await Project(kernel);
        var task = Node<TaskViewModel>(tree, _ => true);

        // Online mode, a paused task and an unavailable function are sent, then the queued UI work
        // is run.
        await tree.Send(new Application.Messages.EnableOnlineMode());
        await tree.Send(new Application.Messages.ProjectTree.OnlineDebug.MarkTasksAsPaused(Task1));
        await tree.Send(new MarkComponentAsUnavailable(Function1, Application.ProjectTreeNodeMessage.AsError("Not found")));
        await Settle();

        // Renaming and adding links are refused in online mode.
        Assert.False(tree.RenameComponentCommand.CanExecute(task));
        Assert.False(tree.AddProgramLinkToTask.CanExecute(task));
        // Pausing the task marks its linked programs as suspended.
        Assert.True(task.IsLinkedProgramSuspended);
        Assert.True(Node<FunctionViewModel>(tree, _ => true).IsUnavailable);
    }

    [AvaloniaFact]
    public async Task A_device_added_in_the_configurators_tab_joins_the_tree_and_the_project_and_a_slave_imports_a_devices_tags()
    {
        using var ui = new Ui();
        var window = ui.Kernel.Get<Details.Views.MainWindow>();
        window.Show();
        var presenter = ui.Kernel.Get<MainPresenter>();
        var tree = ui.Kernel.Get<ProjectTreePresenter>();
        var file = await ProjectJobsTests.Opened(ui, presenter, Ui.ProjectJson("target=" + Guid.Empty, "tcpMaster=Modbus1", "slave=Modbus1>Pump",
            "configurator=Panel 0", "tags:Panel 0=Speed"));
        // The underscore in the header is the menu item's access-key marker.
        var menu = Ui.Find<MenuItem>(window, m => Equals(m.Header, "Add device from con_figurator"));
        // The menu becomes enabled once the project is loaded.
        await Ui.Until(() => menu.IsEffectivelyEnabled);

        Ui.Click(menu);
        // Render ticks let the configurator tab be templated until its Add button appears.
        await Ui.Until(() =>
        {
            AvaloniaHeadlessPlatform.ForceRenderTimerTick();
            return window.GetVisualDescendants().OfType<Button>().Any(b => Equals(b.Content, "Add"));
        });
        var add = window.GetVisualDescendants().OfType<Button>().Single(b => Equals(b.Content, "Add"));
        ((StackPanel)add.Parent!).Children.OfType<TextBox>().Single().Text = "Panel 1";
        add.RaiseEvent(new Avalonia.Interactivity.RoutedEventArgs(Button.ClickEvent));
        await Ui.Until(() => All<ConfiguratorDeviceViewModel>(tree.ViewModel.Items).Count() == 2);
        // The import entry is the last in the slave's menu.
        var import = All<SlaveDeviceViewModel>(tree.ViewModel.Items).Single().MenuItems.Last();
        import.Command!.Execute(import.CommandParameter);
        var selection = await ui.Window<Details.Views.ConfiguratorDeviceSelectionWindow>();
        var devices = Ui.Find<ListBox>(selection, _ => true);
        // Picks Panel 0, the device whose Speed tag the file lists.
        devices.SelectedItem = devices.Items.OfType<ConfiguratorDeviceViewModel>().Single(d => d.Name == "Panel 0");
        Ui.Find<Button>(selection, b => Equals(b.Content, "Import")).Command!.Execute(null);
        await Ui.Until(() => DeviceJobsTests.Lines(window).Contains("Imported 1 tag(s) of Panel 0 into Pump."));
        await presenter.OnSaveProject();

        // Both configurators are saved in order, and the slave's text holds the imported tag.
        await Ui.Until(() => File.ReadAllText(file).Contains("\"configurator\": [\n    \"Panel 0\",\n    \"Panel 1\""));
        Assert.Contains("\"text:Pump\": [\n    \"Speed\"", File.ReadAllText(file));
    }

    [Fact]
    public void The_validator_accepts_only_free_IEC_identifiers()
    {
        var validator = new ProjectTreeItemNameValidator();
        string[] others = ["Pump"];

        // Motor_1 is free and well-formed.
        Assert.Equal(System.ComponentModel.DataAnnotations.ValidationResult.Success, validator.Validation("Motor_1", others));
        // Refused: a leading digit, a leading underscore, two underscores in a row, a non-ASCII
        // letter, the keyword INT and the empty name.
        Assert.All(new[] { "1Motor", "_Motor", "Motor__1", "Motör", "INT", "" },
            name => Assert.Equal("The name is not a valid identifier", validator.Validation(name, others)!.ErrorMessage));
        // Names clash regardless of case, so pump matches Pump.
        Assert.Equal("A component with this name already exists", validator.Validation("pump", others)!.ErrorMessage);
    }

    [Fact]
    public void The_name_generator_takes_the_lowest_free_number()
    {
        var service = new GenerateInstanceNameService();

        // Pump_1 is taken, so 2 is the lowest free number; pump_3 and Motor_2 don't change that.
        Assert.Equal(Prelude.Some("Pump_2"), service.GenerateInstanceNameBy("Pump", ["Pump_1", "pump_3", "Motor_2"]));
        // With nothing taken, numbering starts at 1.
        Assert.Equal(Prelude.Some("Pump_1"), service.GenerateInstanceNameBy("Pump", []));
    }
}

/// <summary>
/// Builds the tree from the same messages as ProjectTreeTests and checks what the view draws.
/// </summary>
public sealed class ProjectTreeViewTests
{
    [AvaloniaFact]
    public async Task The_view_shows_the_tree_the_messages_build()
    {
        using var kernel = Ui.CreateKernel();
        var tree = await ProjectTreeTests.Project(kernel);
        var window = new Avalonia.Controls.Window { Width = 360, Height = 300, Content = new Details.Views.ProjectTreeView { DataContext = tree } };
        window.Show();
        await ProjectTreeTests.Settle();

        // Text of every drawn TextBlock, to check that the device, task, program and library
        // manager are all shown.
        var texts = window.GetVisualDescendants().OfType<Avalonia.Controls.TextBlock>().Select(t => t.Text).ToArray();
        Assert.Contains("Plc", texts);
        Assert.Contains("Fast", texts);
        Assert.Contains("Main", texts);
        Assert.Contains("Library manager", texts);

        var main = tree.ViewModel.Items.OfType<DeviceViewModel>().Single().Items.OfType<PouViewModel>().Single().Items.OfType<ProgramViewModel>().Single();
        // Rename switches Main's row to an edit box holding its name.
        tree.RenameComponentCommand.Execute(main);
        await ProjectTreeTests.Settle();
        Assert.Contains(window.GetVisualDescendants().OfType<Avalonia.Controls.TextBox>(), box => box.Text == "Main");
    }

    [AvaloniaFact]
    public async Task A_warning_on_a_function_turns_its_icon_to_the_warning_image_with_the_message_as_tip()
    {
        using var kernel = Ui.CreateKernel();
        var tree = await ProjectTreeTests.Project(kernel);
        var view = new Details.Views.ProjectTreeView { DataContext = tree };
        new Avalonia.Controls.Window { Content = view }.Show();
        await ProjectTreeTests.Settle();
        // The converter is taken from the view's resources so that the images can be compared by
        // reference.
        var converter = (Adapters.Converters.TreeViewItemImageConverter)view.Resources["FunctionImageConverter"]!;
        var function = view.GetVisualDescendants().OfType<Alta.Themes.Controls.EditableBlock>().Single(b => b.DataContext is FunctionViewModel);
        // Before any warning, the function shows the converter's default image.
        Assert.Same(converter.DefaultImage, function.Image);

        // A warning with its message and title for the function's id.
        await tree.Send(UpdateProjectTreeItemIcon.WithWarning(ProjectTreeTests.Function1, "Name differs from the file", "Sync"));
        await ProjectTreeTests.Settle();

        Assert.Same(converter.WarningImage, function.Image);
        // The message and title reach the block as the image's error text.
        Assert.Equal(("Name differs from the file", "Sync"), (function.ImageErrorMessage, function.ImageErrorTitle));
    }
}
