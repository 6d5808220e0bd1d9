/*
 * Ends a node's name editing and restores its name.
 */
namespace Application.Messages.ProjectTree;

public sealed class CancelNameEditing
{
    public CancelNameEditing(Guid componentUId)
    {
        ComponentUId = componentUId;
    }

    public Guid ComponentUId { get; }
}
