/*
 * A program link is valid again.
 */
using System.Collections.Immutable;

namespace ProjectTree.Messages.Events;

/// <summary>
/// A link is found by TaskComponentUId together with LinkName, as in the linked and unlinked
/// events; ProgramExecutionOrder places it within the task, and Image holds bytes passed on
/// unchanged, since ImmutableArray cannot be altered.
/// </summary>
public sealed class ProgramLinkBecomeValidEvent
{
    public ProgramLinkBecomeValidEvent(Guid taskComponentUId, int programExecutionOrder, string linkName, ImmutableArray<byte> image)
    {
        TaskComponentUId = taskComponentUId;
        ProgramExecutionOrder = programExecutionOrder;
        LinkName = linkName;
        Image = image;
    }

    public Guid TaskComponentUId { get; }
    public int ProgramExecutionOrder { get; }
    public string LinkName { get; }
    public ImmutableArray<byte> Image { get; }
}
