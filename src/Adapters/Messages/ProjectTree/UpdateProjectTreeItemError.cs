/*
 * Sets or clears the error shown on one project tree item. The private constructor forces callers
 * through WithError or AsFixed.
 */
using System;
using Application;

namespace BrariTix.Infrastructure.Adapters.Messages.ProjectTree
{
  public sealed class UpdateProjectTreeItemError
  {
    private UpdateProjectTreeItemError(Guid componentUId, ProjectTreeNodeMessage? error = null)
    {
      ComponentUId = componentUId;
      Error = error;
    }

    public Guid ComponentUId { get; }
    public ProjectTreeNodeMessage? Error { get; }

    public static UpdateProjectTreeItemError WithError(Guid componentUId, ProjectTreeNodeMessage message)
    {
      return new UpdateProjectTreeItemError(componentUId, message);
    }

    /// <summary>
    /// Leaves Error null, which is how a fixed item is told apart from one with an error.
    /// </summary>
    public static UpdateProjectTreeItemError AsFixed(Guid componentUId)
    {
      return new UpdateProjectTreeItemError(componentUId);
    }
  }
}
