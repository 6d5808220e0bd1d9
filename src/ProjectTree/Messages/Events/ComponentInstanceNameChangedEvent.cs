/*
 * A component's instance name changed.
 */
namespace ProjectTree.Messages.Events;

/// <summary>
/// Carries the component's Guid and the new instance name only; the old name is not included, so a
/// subscriber needing it must have kept it.
/// </summary>
public sealed class ComponentInstanceNameChangedEvent
{
    public ComponentInstanceNameChangedEvent(Guid componentUId, string newInstanceName)
    {
        ComponentUId = componentUId;
        NewInstanceName = newInstanceName;
    }

    public Guid ComponentUId { get; }
    public string NewInstanceName { get; }
}
