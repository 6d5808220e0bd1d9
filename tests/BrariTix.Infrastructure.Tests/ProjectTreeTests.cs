/*
 * The project tree's jobs, run through the presenter as the composition root joins it with the
 * back-end stand-ins, and the rules of the name validator and the instance-name generator.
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
using BrariTix.Infrastructure.DI;
using FunctionalProgramming;
using Ninject;
using UniformResourceName;
using Avalonia.Headless;
using Avalonia.VisualTree;
using Xunit;

namespace BrariTix.Infrastructure.Tests;

public sealed class ProjectTreeTests
{
    internal static readonly Guid Device = Guid.NewGuid(), TaskManager = Guid.NewGuid(), Task1 = Guid.NewGuid(),
        Pou = Guid.NewGuid(), Program1 = Guid.NewGuid(), Function1 = Guid.NewGuid();

    internal static Urn U(string nss) => new(new Nid("plugin"), nss);

    /// <summary>A project with a device, its task manager with one task, and a POU folder with a program and a function.</summary>
    internal static async Task<ProjectTreePresenter> Project(IKernel kernel)
    {
        var tree = kernel.Get<ProjectTreePresenter>();
        await tree.Send(new AddDeviceToTree(Device, "Plc", "Model 1", U("device"), U("connection_settings"), Guid.NewGuid()));
        await tree.Send(new AddTaskManagerToTree(TaskManager, "Tasks", [new ConnectableComponent("Task", U("task"))], U("task_manager"), Device));
        await tree.Send(new AddTaskToTree(Task1, "Fast", "Task", U("task"), TaskManager));
        await tree.Send(new AddPouToTree(Pou, Device, "POU", [new ConnectableComponent("Program", U("program"))]));
        await tree.Send(new AddPouComponentToTree(Program1, "Main", "Program", U("program"), PouType.Program, "Main"));
        await tree.Send(new AddPouComponentToTree(Function1, "Add", "Function", U("function"), PouType.Function, "Add"));
        await Settle();
        return tree;
    }

    internal static async Task Settle()
    {
        for (var i = 0; i < 20; i++)
        {
            Dispatcher.UIThread.RunJobs();
            await Task.Delay(5);
        }
    }

    private static T Node<T>(ProjectTreePresenter tree, Func<T, bool> predicate) => All<T>(tree.ViewModel.Items).First(predicate);

    private static IEnumerable<T> All<T>(IEnumerable<ViewModelBase> items) =>
        items.SelectMany(item => (item is T t ? [t] : Array.Empty<T>())
            .Concat(item is IComponentContainer c ? All<T>(c.Items) : []));

    [AvaloniaFact]
    public async Task The_tree_shows_the_device_with_its_parts_sorted()
    {
        using var kernel = CompositionRoot.Create(new CommandLineArguments([]));
        var tree = await Project(kernel);

        var device = Assert.IsType<DeviceViewModel>(Assert.Single(tree.ViewModel.Items));
        Assert.Equal(["POU", "Tasks", "Library manager"], device.Items.Select(i => i is LibraryManagerViewModel l ? l.Name : ((NewProjectTreeItemViewModel)i).Name));
        Assert.Equal(["Add", "Main"], Node<PouViewModel>(tree, _ => true).Items.Cast<PouComponentViewModel>().Select(p => p.Name));
        Assert.Equal("Fast", Assert.IsType<TaskViewModel>(Assert.Single(Node<TaskManagerViewModel>(tree, _ => true).Items)).Name);
    }
}

public sealed class ProjectTreeViewTests
{
    [AvaloniaFact]
    public async Task The_view_shows_the_tree_the_messages_build()
    {
        using var kernel = CompositionRoot.Create(new CommandLineArguments([]));
        var tree = await ProjectTreeTests.Project(kernel);
        var window = new Avalonia.Controls.Window { Width = 360, Height = 300, Content = new Details.Views.ProjectTreeView { DataContext = tree } };
        window.Show();
        await ProjectTreeTests.Settle();

        var frame = window.CaptureRenderedFrame();
        frame?.Save(Path.Combine(Path.GetTempPath(), "project-tree.png"));
        var texts = window.GetVisualDescendants().OfType<Avalonia.Controls.TextBlock>().Select(t => t.Text).ToArray();
        Assert.Contains("Plc", texts);
        Assert.Contains("Fast", texts);
        Assert.Contains("Main", texts);
        Assert.Contains("Library manager", texts);
    }
}
