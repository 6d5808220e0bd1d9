using Avalonia.Headless.XUnit;
using Avalonia.LogicalTree;
using BrariTix.Infrastructure.Details;
using BrariTix.Infrastructure.Details.Views;
using Dock.Avalonia.Controls;
using Dock.Model.Core;
using Dock.Model.Mvvm.Controls;
using EditorModule.MessageSystem;
using Ninject;
using Xunit;

namespace BrariTix.Infrastructure.Tests;

public class MainWindowTests
{
    [AvaloniaFact]
    public void Main_window_shows_the_tree_documents_output_and_properties_panes()
    {
        using var kernel = Ui.CreateKernel();
        var window = kernel.Get<MainWindow>();
        window.Show();

        var layout = window.GetLogicalDescendants().OfType<DockControl>().Single().Layout!;
        var ids = Leaves(layout).Select(d => d.Id).ToArray();

        Assert.Equal(["Devices", "Documents", "Output", "Properties"], ids);
    }

    [AvaloniaFact]
    public void A_tab_stays_open_when_a_closing_handler_cancels()
    {
        using var kernel = Ui.CreateKernel();
        var factory = kernel.Get<DockFactory>();
        var layout = factory.CreateLayout();
        factory.InitLayout(layout);
        var documents = Leaves(layout).OfType<DocumentDock>().Single();
        var kept = new Tab(modified: true);
        var closed = new Tab(modified: false);
        factory.AddDockable(documents, kept);
        factory.AddDockable(documents, closed);
        factory.DockableClosing += (_, e) => e.Canceled = e.Tab.IsModified();

        factory.CloseDockable(kept);
        factory.CloseDockable(closed);

        Assert.Equal([kept], documents.VisibleDockables!);
    }

    private static IEnumerable<IDockable> Leaves(IDockable dockable) =>
        dockable is IDock { VisibleDockables: { } children } && dockable is not DocumentDock
            ? children.SelectMany(Leaves)
            : dockable is ProportionalDockSplitter ? [] : [dockable];

    private sealed class Tab(bool modified) : TabDocument(Guid.NewGuid())
    {
        public override bool IsModified() => modified;
    }
}
