/*
 * The main window: shows the Dock layout.
 */
using Avalonia.Controls;

namespace BrariTix.Infrastructure.Details.Views;

public partial class MainWindow : Window
{
    public MainWindow()
    {
        InitializeComponent();
    }

    public MainWindow(DockFactory dockFactory) : this()
    {
        var layout = dockFactory.CreateLayout();
        dockFactory.InitLayout(layout);
        DockControl.Factory = dockFactory;
        DockControl.Layout = layout;
    }
}
