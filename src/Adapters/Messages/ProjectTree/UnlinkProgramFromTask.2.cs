/*
 * Message asking to unlink a named program from a task, carrying the program's execution order.
 */
using System;

namespace BrariTix.Infrastructure.Adapters.Messages.ProjectTree;

internal sealed class UnlinkProgramFromTask
{
    internal Guid TaskComponentUId { get; }
    internal string ProgramName { get; }

    public int ProgramExecutionOrder { get; }

    internal UnlinkProgramFromTask(Guid taskComponentUId, string programName, int programExecutionOrder)
    {
        // An empty task Guid or a null or blank program name throws ArgumentException. Execution
        // order is not checked, so zero and negative values are accepted.
        if (taskComponentUId == Guid.Empty)
        {
            throw new ArgumentException(null, nameof(taskComponentUId));
        }

        if (string.IsNullOrWhiteSpace(programName))
        {
            throw new ArgumentException(null, nameof(programName));
        }

        TaskComponentUId = taskComponentUId;
        ProgramName = programName;
        ProgramExecutionOrder = programExecutionOrder;
    }
}
