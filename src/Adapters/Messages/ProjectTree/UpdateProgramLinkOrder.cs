/*
 * Moves a named program link within a task from one execution order to another. The arguments are
 * checked on construction.
 */
using System;

namespace BrariTix.Infrastructure.Adapters.Messages.ProjectTree;

public sealed class UpdateProgramLinkOrder
{
  public Guid TaskComponentUId { get; }
  public string LinkName { get; }
  public int OldOrder { get; }
  public int NewOrder { get; }

  public UpdateProgramLinkOrder(Guid taskComponentUId, string linkName, int oldOrder, int newOrder)
  {
    // An empty task id, a blank name, or a negative old or new order throws ArgumentException.
    // Equal orders pass, for example old 2 and new 2.
    if (taskComponentUId == Guid.Empty)
      throw new ArgumentException(null, nameof(taskComponentUId));
    if (string.IsNullOrWhiteSpace(linkName))
      throw new ArgumentException(null, nameof(linkName));
    if (oldOrder < 0)
      throw new ArgumentException(null, nameof(oldOrder));
    if (newOrder < 0)
      throw new ArgumentException(null, nameof(newOrder));
    TaskComponentUId = taskComponentUId;
    LinkName = linkName;
    OldOrder = oldOrder;
    NewOrder = newOrder;
  }
}
