/*
 * A public message type with an internal constructor, which validates a task id, a program name
 * and an execution order before storing them.
 */
using System;

namespace BrariTix.Infrastructure.Adapters.Messages.ProjectTree;

public sealed class LinkProgramToTask
{
    /// <summary>
    /// Checks run in a fixed order: id, then order, then name. When several arguments are bad, the
    /// ArgumentException names the first one that fails. An execution order of 0 is valid.
    /// </summary>
    internal LinkProgramToTask(Guid taskComponentUId, string programName, int programExecutionOrder)
    {
	    if (taskComponentUId == Guid.Empty)
	    {
		    throw new ArgumentException(null, nameof(taskComponentUId));
	    }

	    if (int.IsNegative(programExecutionOrder))
	    {
		    throw new ArgumentException(null, nameof(programExecutionOrder));
	    }
	    
	    if (string.IsNullOrWhiteSpace(programName))
	    {
		    throw new ArgumentException(null, nameof(programName));
	    }
	    
		
	    TaskComponentUId = taskComponentUId;
	    ProgramName = programName;
	    ProgramExecutionOrder = programExecutionOrder;
    }

    internal Guid TaskComponentUId { get; }
    internal string ProgramName { get; }
    public int ProgramExecutionOrder { get; }
}
