/*
 * The properties pane; it has nothing to show yet.
 */
using Avalonia.Controls;

namespace BrariTix.Infrastructure.Details.Views;

public partial class PropertiesView : UserControl
{
    public PropertiesView()
    {
        InitializeComponent();
    }
}
