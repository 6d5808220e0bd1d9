/*
 * Pairs a component id with the ProjectTreeNodeMessage to show while that component is
 * unavailable.
 */
using System;
using Application;

namespace BrariTix.Infrastructure.Adapters.Messages.ProjectTree;

internal sealed class MarkComponentAsUnavailable
{
  internal Guid ComponentUId { get; }
  internal ProjectTreeNodeMessage Message { get; }

  public MarkComponentAsUnavailable(Guid componentUId, ProjectTreeNodeMessage message)
  {
    ComponentUId = componentUId;
    Message = message;
  }
}
