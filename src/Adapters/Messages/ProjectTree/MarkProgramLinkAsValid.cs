/*
 * Reports a program link in a task as valid, carrying its order, name and image bytes. Bad input
 * is rejected on construction.
 */
using System;
using System.Collections.Immutable;

namespace BrariTix.Infrastructure.Adapters.Messages.ProjectTree;

public sealed class MarkProgramLinkAsValid
{
  public Guid TaskComponentUId { get; }
  public string LinkName { get; }
  public int Order { get; }
  public ImmutableArray<byte> Image { get; }

  public MarkProgramLinkAsValid(Guid taskComponentUId, int order,
    string linkName, ImmutableArray<byte> image)
  {
    // Checks run in this order: task id, order, name, image. The first failure throws
    // ArgumentException. For example, order -1 with a blank name reports order.
    if (taskComponentUId == Guid.Empty)
      throw new ArgumentException(null, nameof(taskComponentUId));
    if (order < 0)
      throw new ArgumentException(null, nameof(order));
    if (string.IsNullOrWhiteSpace(linkName))
      throw new ArgumentException(null, nameof(linkName));
    if (image.IsEmpty)
      throw new ArgumentException(null, nameof(image));
    TaskComponentUId = taskComponentUId;
    Order = order;
    LinkName = linkName;
    Image = image;
  }
}
