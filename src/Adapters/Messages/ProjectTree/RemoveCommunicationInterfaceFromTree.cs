/*
 * Names, by component id, the communication interface node to take out of the project tree.
 */
using System;

namespace BrariTix.Infrastructure.Adapters.Messages.ProjectTree
{
  internal sealed class RemoveCommunicationInterfaceFromTree
  {
    internal RemoveCommunicationInterfaceFromTree(Guid componentUId)
    {
      ComponentUId = componentUId;
    }

    internal Guid ComponentUId { get; }
  }
}
