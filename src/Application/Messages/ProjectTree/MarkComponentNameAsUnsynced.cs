/*
 * Marks a component whose name differs from its file name.
 */
namespace Application.Messages.ProjectTree;

public sealed class MarkComponentNameAsUnsynced
{
    public MarkComponentNameAsUnsynced(Guid componentUId)
    {
        ComponentUId = componentUId;
    }

    public Guid ComponentUId { get; }
}
