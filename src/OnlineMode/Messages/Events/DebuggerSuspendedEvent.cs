/*
 * The debugger stopped in a task.
 */
namespace OnlineMode.Messages.Events;

public sealed class DebuggerSuspendedEvent
{
    public DebuggerSuspendedEvent(Guid taskComponentUId)
    {
        TaskComponentUId = taskComponentUId;
    }

    public Guid TaskComponentUId { get; }
}
