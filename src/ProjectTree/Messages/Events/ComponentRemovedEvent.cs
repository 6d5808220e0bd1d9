/*
 * A component was removed.
 */
namespace ProjectTree.Messages.Events;

/// <summary>
/// Names the removed component only by its Guid; every event handler registered for this type, a
/// base class or an interface of it receives it.
/// </summary>
public sealed class ComponentRemovedEvent
{
    public ComponentRemovedEvent(Guid removedComponentUId)
    {
        RemovedComponentUId = removedComponentUId;
    }

    public Guid RemovedComponentUId { get; }
}
