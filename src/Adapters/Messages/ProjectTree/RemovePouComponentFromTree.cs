/*
 * Names, by component id, the POU component node to take out of the tree.
 */
using System;

namespace BrariTix.Infrastructure.Adapters.Messages.ProjectTree;

internal sealed class RemovePouComponentFromTree
{
  internal RemovePouComponentFromTree(Guid componentUId)
  {
    ComponentUId = componentUId;
  }

  internal Guid ComponentUId { get; }
}
