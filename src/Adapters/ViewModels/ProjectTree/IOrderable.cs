/*
 * A tree node with a fixed place among its siblings, IOrderable: sorted by Order before the named
 * nodes. IRemovable: a node that tells whether Delete may remove it.
 */
namespace BrariTix.Infrastructure.Adapters.ViewModels.ProjectTree;

public interface IOrderable
{
    int Order { get; }
}

public interface IRemovable
{
    bool CanRemove();
}
