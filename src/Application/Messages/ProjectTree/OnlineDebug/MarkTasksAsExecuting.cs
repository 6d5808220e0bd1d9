/*
 * Tells the project tree that the tasks run again.
 */
namespace Application.Messages.ProjectTree.OnlineDebug;

public sealed class MarkTasksAsExecuting
{
}
