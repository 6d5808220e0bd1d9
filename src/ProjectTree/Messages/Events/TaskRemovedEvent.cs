/*
 * A task was removed.
 */
namespace ProjectTree.Messages.Events;

/// <summary>
/// Carries only the task's Guid; TaskAddedEvent calls the same kind of Guid ComponentUId.
/// </summary>
public sealed class TaskRemovedEvent
{
    public TaskRemovedEvent(Guid taskComponentUId)
    {
        TaskComponentUId = taskComponentUId;
    }

    public Guid TaskComponentUId { get; }
}
