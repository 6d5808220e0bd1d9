/*
 * Whether a program is linked from any task.
 */
namespace ProjectTree.Messages.Events;

public sealed class ProgramStateChangedEvent
{
    public ProgramStateChangedEvent(Guid programComponentUId, bool hasLinksFromTasks)
    {
        ProgramComponentUId = programComponentUId;
        HasLinksFromTasks = hasLinksFromTasks;
    }

    public Guid ProgramComponentUId { get; }
    public bool HasLinksFromTasks { get; }
}
