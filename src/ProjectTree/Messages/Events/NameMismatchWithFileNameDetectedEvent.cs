/*
 * A component's name differs from its file name.
 */
namespace ProjectTree.Messages.Events;

public sealed class NameMismatchWithFileNameDetectedEvent
{
    public NameMismatchWithFileNameDetectedEvent(Guid componentUId, string instanceName)
    {
        ComponentUId = componentUId;
        InstanceName = instanceName;
    }

    public Guid ComponentUId { get; }
    public string InstanceName { get; }
}
