/*
 * Requests removal of a named program link from a task at the given execution order.
 */
using System;

namespace BrariTix.Infrastructure.Adapters.Messages.ProjectTree;

internal sealed class UnlinkProgramFromTask
{
  internal UnlinkProgramFromTask(Guid taskComponentUId, string linkName, int programExecutionOrder)
  {
    // Only the task id and link name are checked. Unlike LinkProgramToTask, the order is stored as
    // given, even when it is negative.
    if (taskComponentUId == Guid.Empty)
      throw new ArgumentException(null, nameof(taskComponentUId));
    if (string.IsNullOrWhiteSpace(linkName))
      throw new ArgumentException(null, nameof(linkName));
    TaskComponentUId = taskComponentUId;
    LinkName = linkName;
    ProgramExecutionOrder = programExecutionOrder;
  }

  internal Guid TaskComponentUId { get; }
  internal string LinkName { get; }
  public int ProgramExecutionOrder { get; }
}
