/*
 * Resolves the main window from the kernel, shows it headlessly, and checks that the one dock
 * control's layout flattens to exactly the four panes, in this order.
 */
using Avalonia.Headless.XUnit;
using Avalonia.LogicalTree;
using BrariTix.Infrastructure.Details.Views;
using Dock.Avalonia.Controls;
using Dock.Model.Core;
using Dock.Model.Mvvm.Controls;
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

    /// <summary>
    /// Depth-first: a dock with visible children is expanded, but a DocumentDock stays one leaf and
    /// splitters drop out.
    /// </summary>
    private static IEnumerable<IDockable> Leaves(IDockable dockable) =>
        dockable is IDock { VisibleDockables: { } children } && dockable is not DocumentDock
            ? children.SelectMany(Leaves)
            : dockable is ProportionalDockSplitter ? [] : [dockable];
}
