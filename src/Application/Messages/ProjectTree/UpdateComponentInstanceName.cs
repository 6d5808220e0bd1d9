/*
 * A component's new instance name for the project tree.
 */
namespace Application.Messages.ProjectTree;

public sealed class UpdateComponentInstanceName
{
    public UpdateComponentInstanceName(Guid componentUId, string newInstanceName)
    {
        ComponentUId = componentUId;
        NewInstanceName = newInstanceName;
    }

    public Guid ComponentUId { get; }
    public string NewInstanceName { get; }
}
