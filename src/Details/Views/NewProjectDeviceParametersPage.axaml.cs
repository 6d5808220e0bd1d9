/*
 * The wizard's device page: the device targets and the chosen target's modifications.
 */
using Avalonia.Controls;

namespace BrariTix.Infrastructure.Details.Views;

public partial class NewProjectDeviceParametersPage : UserControl
{
    public NewProjectDeviceParametersPage()
    {
        InitializeComponent();
    }
}
