/*
 * A program was linked to a task.
 */
namespace ProjectTree.Messages.Events;

/// <summary>
/// Has the same three fields as ProgramUnlinkedFromTaskEvent; ProgramExecutionOrder tells where the
/// new link sits among the task's links.
/// </summary>
public sealed class ProgramLinkedToTaskEvent
{
    public ProgramLinkedToTaskEvent(Guid taskComponentUId, string linkName, int programExecutionOrder)
    {
        TaskComponentUId = taskComponentUId;
        LinkName = linkName;
        ProgramExecutionOrder = programExecutionOrder;
    }

    public Guid TaskComponentUId { get; }
    public string LinkName { get; }
    public int ProgramExecutionOrder { get; }
}
