/*
 * Reports an error on a program link in a task. It turns the given text and title into an error
 * ProjectTreeNodeMessage and carries the link's order, name and image.
 */
using System;
using System.Collections.Immutable;

using Application;

namespace BrariTix.Infrastructure.Adapters.Messages.ProjectTree;

public sealed class UpdateProgramLinkError
{
  public Guid TaskComponentUId { get; }
  public int ProgramOrder { get; }
  public ProjectTreeNodeMessage Message { get; }
  public string LinkName { get; }
  public ImmutableArray<byte> Image { get; }

  public UpdateProgramLinkError(Guid taskComponentUId, int programOrder,
    string errorMessage, string errorTitle, string linkName, ImmutableArray<byte> image)
  {
    // An empty task id, a negative order, a blank name or an empty image throws ArgumentException.
    // The error text and title are not checked.
    if (taskComponentUId == Guid.Empty)
      throw new ArgumentException(null, nameof(taskComponentUId));
    if (programOrder < 0)
      throw new ArgumentException(null, nameof(programOrder));
    if (string.IsNullOrWhiteSpace(linkName))
      throw new ArgumentException(null, nameof(linkName));
    if (image.IsEmpty)
      throw new ArgumentException(null, nameof(image));
    TaskComponentUId = taskComponentUId;
    // This runs after validation, so arguments that fail the checks never reach AsError.
    Message = ProjectTreeNodeMessage.AsError(errorMessage, errorTitle);
    LinkName = linkName;
    ProgramOrder = programOrder;
    Image = image;
  }
}
