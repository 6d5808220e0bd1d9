/*
 * Code-behind for a user control whose only logic is loading its markup in the constructor.
 */
using Avalonia;
using Avalonia.Controls;

using Alta.Resources.Models;

using BrariTix.Infrastructure.Adapters.Presenters;
using BrariTix.Infrastructure.Details.Behaviors;
using BrariTix.Infrastructure.Details.Models.Selectors;
using BrariTix.UI.Models;

using Avalonia.Controls.Primitives;
using Avalonia.Input;

namespace BrariTix.Infrastructure.Details.Views;
public partial class ProjectTreeView : UserControl
{
    public ProjectTreeView()
    {
        // Loads the markup and its item templates; without this call the control has no templates
        // or bindings.
        this.InitializeComponent();
    }
}
