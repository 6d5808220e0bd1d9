/*
 * Removes a component's node from the project tree.
 */
namespace Application.Messages.ProjectTree;

public sealed class RemoveComponentFromTree
{
    public RemoveComponentFromTree(Guid componentUId)
    {
        ComponentUId = componentUId;
    }

    public Guid ComponentUId { get; }
}
