/*
 * A component's name matches its file name again.
 */
namespace ProjectTree.Messages.Events;

public sealed class NameMismatchWithFileNameFixedEvent
{
    public NameMismatchWithFileNameFixedEvent(Guid componentUId)
    {
        ComponentUId = componentUId;
    }

    public Guid ComponentUId { get; }
}
