/*
 * A program was unlinked from a task.
 */
namespace ProjectTree.Messages.Events;

/// <summary>
/// Has the same three fields as ProgramLinkedToTaskEvent, so a subscriber finds the link by task
/// Guid and LinkName and uses ProgramExecutionOrder to locate its slot.
/// </summary>
public sealed class ProgramUnlinkedFromTaskEvent
{
    public ProgramUnlinkedFromTaskEvent(Guid taskComponentUId, string linkName, int programExecutionOrder)
    {
        TaskComponentUId = taskComponentUId;
        LinkName = linkName;
        ProgramExecutionOrder = programExecutionOrder;
    }

    public Guid TaskComponentUId { get; }
    public string LinkName { get; }
    public int ProgramExecutionOrder { get; }
}
