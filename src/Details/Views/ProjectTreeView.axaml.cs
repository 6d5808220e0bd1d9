using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Media;
using Avalonia.Threading;

namespace BrariTix.Infrastructure.Details.Views
{
    public partial class ProjectTreeView : UserControl
    {
        public ProjectTreeView()
        {
            InitializeComponent();
            AddNodeTemplates(this.FindControl<TreeView>("Tree")!);
        }
    }
}
