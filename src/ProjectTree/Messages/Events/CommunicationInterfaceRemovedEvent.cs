/*
 * A communication interface was removed.
 */
namespace ProjectTree.Messages.Events;

/// <summary>
/// Carries only the removed interface's Guid, so a subscriber can match it only against components
/// it already tracks.
/// </summary>
public sealed class CommunicationInterfaceRemovedEvent
{
    public CommunicationInterfaceRemovedEvent(Guid componentUId)
    {
        ComponentUId = componentUId;
    }

    public Guid ComponentUId { get; }
}
