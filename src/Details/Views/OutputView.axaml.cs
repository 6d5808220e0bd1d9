/*
 * The output pane: the output presenter's lines, scrolled to the newest.
 */
using Avalonia.Controls;

namespace BrariTix.Infrastructure.Details.Views;

public partial class OutputView : UserControl
{
    public OutputView()
    {
        InitializeComponent();
    }
}
