/*
 * The device, build and online jobs of the main window, run through the program's kernel: the
 * toolbar commands of MainPresenter go over the bus to the back-end stand-ins, and their answers
 * come back through MessageAdapter.
 */
using Application;
using Application.Messages;
using Avalonia.Controls;
using Avalonia.Controls.Documents;
using Avalonia.Headless.XUnit;
using Avalonia.VisualTree;
using BrariTix.Infrastructure.Adapters;
using BrariTix.Infrastructure.Adapters.Presenters;
using BrariTix.Infrastructure.Details.Views;
using Ninject;
using Xunit;

namespace BrariTix.Infrastructure.Tests;

/// <summary>
/// Each test builds its own Ui kernel, shows the MainWindow from it and drives MainPresenter
/// commands directly, then waits on presenter flags, view-model properties or the output panel's
/// lines. Nothing is shared between tests except the Model lines and the environment variables that
/// some tests set.
/// </summary>
public class DeviceJobsTests
{
    /// <summary>
    /// Project lines handed to Ui.ProjectJson: a target, programs Main and Spare, tasks Fast and
    /// Idle, one link from Fast to Main, and the source text of each program one line at a time.
    /// Spare has no task and Idle has no program, and the build output shows exactly these two
    /// warnings.
    /// </summary>
    private static readonly string[] Model =
        ["target=" + Guid.Empty, "program=Main", "program=Spare", "task=Fast", "task=Idle", "link=Fast>Main",
         "text:Main=PROGRAM Main", "text:Main=VAR x : INT; END_VAR", "text:Main=x := x + 1;", "text:Main=END_PROGRAM", "text:Spare=PROGRAM Spare", "text:Spare=END_PROGRAM"];

    [AvaloniaFact]
    public async Task The_wizard_lists_the_targets_and_their_modifications_from_the_data_file()
    {
        using var ui = new Ui();
        Show(ui);
        var device = ui.Kernel.Get<NewProjectPresenter>().ViewModel.DeviceParametersPageViewModel;

        // The device page fills its target list after the wizard is created, so the test waits for
        // both entries before reading any names.
        await Ui.Until(() => device.Children.Count == 2);
        Assert.Equal(["PLC-100", "PLC-200"], device.Children.Select(t => t.DisplayName));
        Assert.Equal(["PLC-100 standard", "PLC-100 with Ethernet"], device.Children[0].Modifications.Select(m => m.DisplayName));
    }

    [AvaloniaFact]
    public async Task Build_clears_the_output_reports_each_program_task_and_link_and_is_off_until_it_completes()
    {
        using var ui = new Ui();
        var window = Show(ui);
        var presenter = await Opened(ui, [.. Model.Where(line => !line.StartsWith("text:Spare")), "text:Spare=PROGRAM Spare", "text:Spare=THIS IS NOT VALID := := ;", "text:Spare=END_PROGRAM"]);

        // Two builds run. The expected lines below appear once, so the second build must have
        // cleared the first build's output rather than appending to it.
        for (var build = 0; build < 2; build++) // the second shows only its own lines
        {
            await presenter.StartBuilding();
            // As soon as StartBuilding returns, building is disabled. Its becoming enabled again
            // is the only sign the test uses that the build has finished.
            Assert.False(presenter.CanStartBuilding(null));
            await Ui.Until(() => presenter.CanStartBuilding(null));
        }

        // Two programs and two tasks are counted. Main compiles and Spare fails, which gives one
        // error. The two warnings are Idle with no program and Spare with no task.
        Assert.Equal(["Building Line...", "Compiling Line: 2 program(s), 2 task(s).", "Program Main: compiled.", "Error: program Spare, line 2: := expected before 'IS'.",
                      "Task Fast: runs Main.", "Warning: task Idle runs no program.", "Warning: program Spare is linked to no task; it will not run.",
                      "Build failed: 1 error(s), 2 warning(s)."], Lines(window));
    }

    [AvaloniaFact]
    public async Task Stop_cancels_a_running_build()
    {
        using var ui = new Ui();
        var window = Show(ui);
        // Adds programs P1 to P20 to the Model so the build runs long enough for the stop to
        // arrive before it ends.
        var presenter = await Opened(ui, [.. Model, .. Enumerable.Range(1, 20).Select(i => $"program=P{i}")]); // long enough to stop under load

        await presenter.StartBuilding();
        // The build must already have reached Main before it is stopped, so the stop acts on a
        // build that is still running.
        await Ui.Until(() => Lines(window).Contains("Program Main: compiled."));
        await presenter.StopBuilding();

        await Ui.Until(() => presenter.CanStartBuilding(null));
        Assert.Equal("Build cancelled.", Lines(window).Last());
    }

    [AvaloniaFact]
    public async Task Write_sends_the_built_program_to_the_device_with_the_progress_window_and_gives_the_buttons_back()
    {
        using var ui = new Ui();
        var window = Show(ui);
        var presenter = await Opened(ui, Model);
        // Holds one CanStartBuilding value for each time CodeGenerationStarted turns false.
        var buildableWhenTheBuildEnds = new List<bool>(); // the build ends before the write does
        presenter.PropertyChanged += (_, e) =>
        {
            // Only the change to false counts, because that is when code generation has ended and
            // the write is still running.
            if (e.PropertyName == nameof(MainPresenter.CodeGenerationStarted) && !presenter.CodeGenerationStarted)
                buildableWhenTheBuildEnds.Add(presenter.CanStartBuilding(null));
        };

        await Written(presenter);

        // Exactly one build ended during the write. Building was still disabled at that moment
        // because the write had not finished.
        Assert.Equal([false], buildableWhenTheBuildEnds);
        // Any port is accepted. The device answers on the loopback address, and its one program
        // link is the Fast to Main link.
        Assert.Matches(@"^Written to the device at 127\.0\.0\.1:\d+; it runs 1 program link\(s\)\.$", Lines(window).Last());
        Assert.True(presenter.CanStartBuilding(null));
        // The write opened exactly one progress window. It is hidden once the write ends, but its
        // message keeps the address it was writing to.
        var progress = Assert.Single(ui.Opened.OfType<OperationProgressWindow>());
        Assert.False(progress.IsVisible);
        Assert.Matches(@"^Writing Line to the device at 127\.0\.0\.1:\d+\.\.\.$", ((OperationProgressPresenter)progress.DataContext!).ViewModel.Message);
    }

    [AvaloniaFact]
    public async Task Connect_goes_through_connecting_to_connected_with_the_address_and_disconnect_ends_it()
    {
        using var ui = new Ui();
        Show(ui);
        var presenter = await Opened(ui, Model);
        // Records every ConnectionStatus value in the order it changes.
        var seen = new List<ConnectionStatus>();
        presenter.ViewModel.PropertyChanged += (_, e) =>
        {
            if (e.PropertyName == nameof(presenter.ViewModel.ConnectionStatus)) seen.Add(presenter.ViewModel.ConnectionStatus);
        };

        await Connected(presenter);
        // Exactly two changes happen: Connecting and then Connected, with nothing in between.
        Assert.Equal([ConnectionStatus.Connecting, ConnectionStatus.Connected], seen);
        Assert.Matches(@"^127\.0\.0\.1:\d+$", presenter.ViewModel.DeviceIpAddress);

        await presenter.OnDisconnect();
        // Disconnect is not finished when OnDisconnect returns, so the test waits for the status
        // to change.
        await Ui.Until(() => presenter.ViewModel.ConnectionStatus == ConnectionStatus.Disconnected);
    }

    [AvaloniaFact]
    public async Task Connect_with_a_device_setting_the_device_cannot_use_opens_the_connection_settings_tab_and_stays_disconnected()
    {
        using var ui = new Ui();
        // The first octet, 999, is above 255, so the address cannot be used. The variable is set
        // before the window is shown.
        Environment.SetEnvironmentVariable("BRARITIX_DEVICE", "999.1.1.1:1");
        Show(ui);
        var presenter = await Opened(ui, Model);
        // The document dock is where the connection settings tab is expected to appear.
        var documents = ui.Kernel.Get<CustomDocumentDock>();

        await presenter.OnConnect();

        // VisibleDockables can be null, and comparing with true treats null as "no tab yet".
        await Ui.Until(() => documents.VisibleDockables?.Any(tab => tab.Title == "Connection settings") == true);
        Assert.Equal(ConnectionStatus.Disconnected, presenter.ViewModel.ConnectionStatus);
    }

    [AvaloniaFact]
    public async Task A_device_that_stops_answering_shows_offline_and_one_that_misses_the_first_poll_leaves_it_not_connected()
    {
        using var ui = new Ui();
        Show(ui);
        var presenter = await Opened(ui, Model);
        await Connected(presenter);

        // Disposing the kernel's device object makes the connected device stop answering.
        ui.Kernel.Get<Stubs.Backend.StandInDevice>().Dispose();

        await Ui.Until(() => presenter.ViewModel.ConnectionStatus == ConnectionStatus.Offline);
        // Connecting again after Offline ends in Disconnected, because this device misses the
        // first poll.
        await Connected(presenter, ConnectionStatus.Disconnected);
    }

    [AvaloniaFact]
    public async Task Opening_another_project_clears_the_connected_status()
    {
        using var ui = new Ui();
        Show(ui);
        var presenter = await Opened(ui, Model);
        await Connected(presenter);

        // Opening the same Model a second time counts as opening another project.
        await Opened(ui, Model);

        // Both conditions must hold: the status is reset, and Connect is offered again.
        await Ui.Until(() => presenter.ViewModel.ConnectionStatus == ConnectionStatus.Disconnected && presenter.CanOnConnect(null));
    }

    [AvaloniaFact]
    public async Task Connection_settings_in_the_device_menu_open_the_devices_settings_tab()
    {
        using var ui = new Ui();
        var window = Show(ui);
        await Opened(ui, Model);
        var documents = ui.Kernel.Get<CustomDocumentDock>();

        // The underscore in the header marks the access key, so the header has to match it
        // exactly.
        Ui.Click(Ui.Find<MenuItem>(window, m => Equals(m.Header, "Connection _settings")));

        await Ui.Until(() => documents.VisibleDockables?.Any(tab => tab.Title == "Connection settings") == true);
    }

    [AvaloniaFact]
    public async Task Online_mode_goes_on_and_off_as_the_device_confirms()
    {
        using var ui = new Ui();
        Show(ui);
        // The tcpMaster line adds a Modbus component to the project tree. Online writes the
        // project, connects to the device and switches online before returning.
        var presenter = await Online(ui, [.. Model, "tcpMaster=Modbus1"]);
        // Finds the single Modbus component in the tree and takes its first menu item.
        var addSlave = ProjectTreeTests.All<Adapters.ViewModels.ProjectTree.ModbusComponentViewModel>(ui.Kernel.Get<ProjectTreePresenter>().ViewModel.Items).Single().MenuItems[0];
        // While online, that menu item's command cannot execute.
        Assert.False(addSlave.Command!.CanExecute(addSlave.CommandParameter)); // no adding while online

        await presenter.OnSwitchOnlineMode();

        await Ui.Until(() => !presenter.IsOnlineModeEnabled);
        // Online asserted that a new project could not be created, so creating one becomes
        // possible again once online mode is off.
        Assert.True(presenter.CanOnCreateNewProject(null));
    }

    [AvaloniaFact]
    public async Task A_breakpoint_suspends_the_task_and_the_debug_actions_step_continue_locate_and_remove()
    {
        using var ui = new Ui();
        var window = Show(ui);
        var presenter = await Online(ui, [.. Model, "breakpoint=Main:12"]);
        var documents = ui.Kernel.Get<CustomDocumentDock>();
        // The task is suspended at the breakpoint and the breakpoint is listed.
        await Ui.Until(() => presenter.IsDebugSuspended && presenter.ViewModel.IsBreakpointsExist);

        await presenter.OnShowActiveDebuggerTab();
        // Showing the debugger tab both writes the stop message to the output and makes the Main
        // document the active tab.
        await Ui.Until(() => Lines(window).Contains("The debugger stopped in program Main at line 12 (task Fast).") && documents.ActiveDockable?.Title == "Main");
        // After each step, the test waits first for the task to resume and then for it to suspend
        // again. Seeing both changes means the next step starts from the new stop and not from the
        // previous one.
        foreach (var step in new Func<Task>[] { presenter.OnExecuteStepOver, presenter.OnExecuteStepInto, presenter.OnExecuteStepOut })
        {
            await step();
            await Ui.Until(() => !presenter.IsDebugSuspended);
            await Ui.Until(() => presenter.IsDebugSuspended);
        }
        await presenter.OnContinueExecuting();
        await Ui.Until(() => !presenter.IsDebugSuspended);
        // Breakpoints are removed only after Continue has resumed the task.
        await presenter.OnRemoveAllBreakpoints();

        await Ui.Until(() => !presenter.ViewModel.IsBreakpointsExist);
    }

    [AvaloniaFact]
    public async Task Forced_and_prepared_values_show_until_unforced_and_written()
    {
        using var ui = new Ui();
        Show(ui);
        // The force and prepare lines give the online project one forced variable and one prepared
        // value.
        var presenter = await Online(ui, [.. Model, "force=Speed:10", "prepare=Level:3"]);
        await Ui.Until(() => presenter.ViewModel.IsForcedVariablesExist && presenter.ViewModel.IsPreparedValuesExist);

        await presenter.UnforceAllVariables();
        await presenter.OnWriteAllPreparedValues();

        await Ui.Until(() => !presenter.ViewModel.IsForcedVariablesExist && !presenter.ViewModel.IsPreparedValuesExist);
    }

    [AvaloniaTheory]
    [InlineData("99.0", true)]
    [InlineData("1.0", false)]
    public async Task Check_for_updates_offers_only_a_newer_version_from_the_feed(string offered, bool shown)
    {
        // The feed file has a comment line starting with "#" and one version line. The variable is
        // set before the Ui is created.
        var feed = Path.GetTempFileName();
        await File.WriteAllLinesAsync(feed, ["# feed", offered]);
        Environment.SetEnvironmentVariable("BRARITIX_UPDATEFEED", feed);
        using var ui = new Ui();
        var window = Show(ui);
        var presenter = ui.Kernel.Get<MainPresenter>();

        await presenter.OnShowUpdates();
        // The presenter takes its messages in order: once this one is in, the feed's answer is too.
        await presenter.Send(new Application.Messages.MainPresenter.UpdateSaveProjectButton(true));
        // UpdateSaveProjectButton(true) makes CanSaveProject true, so this wait ends once that
        // message has been handled.
        await Ui.Until(() => presenter.CanSaveProject);
        // Lays the window out so any notification view is part of the visual tree before it is
        // searched.
        window.UpdateLayout();

        // The variable is cleared before the asserts, so a failing check does not leave the feed
        // set.
        Environment.SetEnvironmentVariable("BRARITIX_UPDATEFEED", null);
        // "99.0" is offered as an update and "1.0" is not. The view-model flag and the visible
        // notification must agree with each other.
        Assert.Equal(shown, presenter.ViewModel.HasUpdates);
        Assert.Equal(shown, window.GetVisualDescendants().OfType<YesNoNotificationView>().Any());
    }

    private static MainWindow Show(Ui ui)
    {
        var window = ui.Kernel.Get<MainWindow>();
        window.Show();
        return window;
    }

    [AvaloniaFact]
    public async Task The_device_row_menu_connects_and_then_offers_to_disconnect_until_the_device_is_disconnected()
    {
        using var ui = new Ui();
        var window = Show(ui);
        var presenter = await Opened(ui, Model);
        // The device row is the DockPanel whose DataContext is a DeviceViewModel. It only exists
        // after the project tree has been drawn.
        await Ui.Until(() => window.GetVisualDescendants().OfType<DockPanel>().Any(p => p.DataContext is Adapters.ViewModels.ProjectTree.DeviceViewModel));
        var row = window.GetVisualDescendants().OfType<DockPanel>().First(p => p.DataContext is Adapters.ViewModels.ProjectTree.DeviceViewModel);
        // Opens the row's context menu, then takes its first item, which is the connection item.
        row.ContextMenu!.Open(row);
        var connection = row.ContextMenu.Items.OfType<MenuItem>().First();
        Assert.Equal("Connect", connection.Header);

        connection.Command!.Execute(connection.CommandParameter);

        // The same menu item turns into Disconnect once the device is connected.
        await Ui.Until(() => presenter.ViewModel.ConnectionStatus == ConnectionStatus.Connected && Equals(connection.Header, "Disconnect"));

        await presenter.OnDisconnect();
        await Ui.Until(() => Equals(connection.Header, "Connect"));
    }

    /// <summary>Opens a project file with the given lines, as File > Open does, and waits until it may be built.</summary>
    private static async Task<MainPresenter> Opened(Ui ui, string[] lines)
    {
        // Uses a new temporary folder on each call. The name Line is what appears in the build,
        // write and cancel messages.
        var file = Path.Combine(Directory.CreateTempSubdirectory().FullName, "Line" + PathExtensions.ProjectFileExtension);
        await File.WriteAllTextAsync(file, Ui.ProjectJson(lines));
        var presenter = ui.Kernel.Get<MainPresenter>();
        // Waits for building to become possible, which marks the project as loaded.
        await presenter.Send(new ProjectFileSelected(file));
        await Ui.Until(() => presenter.CanStartBuilding(null));
        return presenter;
    }

    /// <summary>
    /// Writes the project and checks that writing is disabled at once, then waits for it to be
    /// enabled again, which marks the end of the write.
    /// </summary>
    private static async Task Written(MainPresenter presenter)
    {
        await presenter.WriteToDevice();
        Assert.False(presenter.CanWriteToDevice(null));
        await Ui.Until(() => presenter.CanWriteToDevice(null));
    }

    /// <summary>
    /// Connects and waits for the given status. It is Connected unless the caller expects the
    /// attempt to end elsewhere, as the offline test does with Disconnected.
    /// </summary>
    private static async Task Connected(MainPresenter presenter, ConnectionStatus status = ConnectionStatus.Connected)
    {
        await presenter.OnConnect();
        await Ui.Until(() => presenter.ViewModel.ConnectionStatus == status);
    }

    /// <summary>
    /// Opens the project, writes it, connects, and waits until switching online is allowed before
    /// switching. The checks depend on this order.
    /// </summary>
    private static async Task<MainPresenter> Online(Ui ui, string[] lines)
    {
        var presenter = await Opened(ui, lines);
        await Written(presenter);
        await Connected(presenter);
        await Ui.Until(() => presenter.CanOnSwitchOnlineMode(null));
        await presenter.OnSwitchOnlineMode();
        await Ui.Until(() => presenter.IsOnlineModeEnabled);
        // While online, creating a new project is disabled.
        Assert.False(presenter.CanOnCreateNewProject(null));
        return presenter;
    }

    /// <summary>
    /// Each Run in the output block named Text is one line, and a Run with null text counts as an
    /// empty line. The layout is updated first so the text is current.
    /// </summary>
    internal static string[] Lines(Window window)
    {
        window.UpdateLayout();
        return window.GetVisualDescendants().OfType<SelectableTextBlock>().First(t => t.Name == "Text")
                     .Inlines!.OfType<Run>().Select(run => run.Text ?? string.Empty).ToArray();
    }
}
