/*
 * Names, by component id, the communication node to take out of the tree.
 */
using System;

namespace BrariTix.Infrastructure.Adapters.Messages.ProjectTree;

internal sealed class RemoveCommunicationFromTree
{
  internal RemoveCommunicationFromTree(Guid componentUId)
  {
    ComponentUId = componentUId;
  }

  internal Guid ComponentUId { get; }
}
