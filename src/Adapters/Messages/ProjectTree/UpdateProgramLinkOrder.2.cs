/*
 * Message moving a linked program from one position to another within a task. A valid task Guid, a
 * non-blank program name and two non-negative orders are required. Equal old and new orders are
 * not rejected.
 */
using System;

namespace BrariTix.Infrastructure.Adapters.Messages.ProjectTree;

public sealed class UpdateProgramLinkOrder
{
    public Guid TaskComponentUId { get; }
    public string ProgramName { get; }
    public int OldOrder { get;  }
    public int NewOrder { get; }

    public UpdateProgramLinkOrder(Guid taskComponentUId, string programName, int oldOrder, int newOrder)
    {
        if (taskComponentUId == Guid.Empty)
        {
            throw new ArgumentException(null, nameof(taskComponentUId));
        }
        if (string.IsNullOrWhiteSpace(programName))
        {
            throw new ArgumentException(null, nameof(programName));
        }
        // Both orders use the same rule: zero is allowed and negatives throw, so 0 to 5 passes
        // while -1 to 2 fails.
        if (int.IsNegative(oldOrder))
        {
            throw new ArgumentException(null, nameof(oldOrder));
        }
        if (int.IsNegative(newOrder))
        {
            throw new ArgumentException(null, nameof(newOrder));
        }

        TaskComponentUId = taskComponentUId;
        ProgramName = programName;
        OldOrder = oldOrder;
        NewOrder = newOrder;
    }
}
