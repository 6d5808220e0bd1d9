/*
 * Clears the name-differs-from-file mark of a component.
 */
namespace Application.Messages.ProjectTree;

public sealed class MarkComponentNameAsSynced
{
    public MarkComponentNameAsSynced(Guid componentUId)
    {
        ComponentUId = componentUId;
    }

    public Guid ComponentUId { get; }
}
