/*
 * Drag and drop roles of tree nodes: a node that can be dragged, a node that takes drops into its
 * children, and a child that marks a drop position.
 */
namespace BrariTix.Infrastructure.Adapters.ViewModels.ProjectTree;

public interface IProjectTreeDraggableItem
{
    string GhostItemName { get; }
}

public interface IProjectTreeDroppableNode
{
}

public interface IProjectTreeDroppableLeaf
{
}
