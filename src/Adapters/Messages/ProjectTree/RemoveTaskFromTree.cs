/*
 * Names, by component id, the task node to take out of the project tree.
 */
using System;

namespace BrariTix.Infrastructure.Adapters.Messages.ProjectTree
{
  internal sealed class RemoveTaskFromTree
  {
    internal RemoveTaskFromTree(Guid componentUId)
    {
      ComponentUId = componentUId;
    }

    internal Guid ComponentUId { get; }
  }
}
