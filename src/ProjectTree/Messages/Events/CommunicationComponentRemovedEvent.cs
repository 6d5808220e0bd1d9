/*
 * A communication was removed.
 */
namespace ProjectTree.Messages.Events;

/// <summary>
/// Names the removed communication only by its Guid; as an event it reaches every handler
/// registered for this type.
/// </summary>
public sealed class CommunicationComponentRemovedEvent
{
    public CommunicationComponentRemovedEvent(Guid componentUId)
    {
        ComponentUId = componentUId;
    }

    public Guid ComponentUId { get; }
}
