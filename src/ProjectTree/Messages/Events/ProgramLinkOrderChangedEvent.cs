/*
 * A program link moved within its task.
 */
namespace ProjectTree.Messages.Events;

/// <summary>
/// Gives both OldOrder and NewOrder, so a subscriber that keeps links by execution order can move
/// this one without re-reading the task; the link is found by TaskComponentUId and LinkName.
/// </summary>
public sealed class ProgramLinkOrderChangedEvent
{
    public ProgramLinkOrderChangedEvent(Guid taskComponentUId, string linkName, int oldOrder, int newOrder)
    {
        TaskComponentUId = taskComponentUId;
        LinkName = linkName;
        OldOrder = oldOrder;
        NewOrder = newOrder;
    }

    public Guid TaskComponentUId { get; }
    public string LinkName { get; }
    public int OldOrder { get; }
    public int NewOrder { get; }
}
