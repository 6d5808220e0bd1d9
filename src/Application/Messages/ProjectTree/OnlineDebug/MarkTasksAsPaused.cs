/*
 * Tells the project tree which task the debugger stopped in.
 */
namespace Application.Messages.ProjectTree.OnlineDebug;

public sealed class MarkTasksAsPaused
{
    public MarkTasksAsPaused(Guid taskComponentUId)
    {
        TaskComponentUId = taskComponentUId;
    }

    public Guid TaskComponentUId { get; }
}
