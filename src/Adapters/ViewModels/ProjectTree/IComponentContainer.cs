/*
 * A tree node that holds child nodes.
 */
using System.Collections.ObjectModel;

namespace BrariTix.Infrastructure.Adapters.ViewModels.ProjectTree;

public interface IComponentContainer
{
    ObservableCollection<ViewModelBase> Items { get; }
}
