/*
 * A yes/no notification: title, text, Yes runs the presenter's command; either button (or a click
 * anywhere on it) dismisses it.
 */
using Avalonia.Controls;

namespace BrariTix.Infrastructure.Details.Views;

public partial class YesNoNotificationView : UserControl
{
    public YesNoNotificationView()
    {
        InitializeComponent();
    }
}
