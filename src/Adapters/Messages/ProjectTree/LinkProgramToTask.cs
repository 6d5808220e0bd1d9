/*
 * Requests a link from a program to a task under a link name at an execution order. The arguments
 * are checked on construction.
 */
using System;

namespace BrariTix.Infrastructure.Adapters.Messages.ProjectTree;

public sealed class LinkProgramToTask
{
  internal LinkProgramToTask(Guid taskComponentUId, string linkName, int programExecutionOrder)
  {
    // An empty task id, a negative order or a blank link name throws ArgumentException naming that
    // parameter. Order zero is allowed.
    if (taskComponentUId == Guid.Empty)
      throw new ArgumentException(null, nameof(taskComponentUId));
    if (programExecutionOrder < 0)
      throw new ArgumentException(null, nameof(programExecutionOrder));
    if (string.IsNullOrWhiteSpace(linkName))
      throw new ArgumentException(null, nameof(linkName));
    TaskComponentUId = taskComponentUId;
    LinkName = linkName;
    ProgramExecutionOrder = programExecutionOrder;
  }

  internal Guid TaskComponentUId { get; }
  internal string LinkName { get; }
  internal int ProgramExecutionOrder { get; }
}
