/*
 * Message asking the project tree to remove a communication interface node by component UId.
 */
using System;

namespace BrariTix.Infrastructure.Adapters.Messages.ProjectTree;

internal sealed class RemoveCommunicationInterfaceFromTree(Guid componentUId)
{
    internal Guid ComponentUId { get; } = componentUId;
}
