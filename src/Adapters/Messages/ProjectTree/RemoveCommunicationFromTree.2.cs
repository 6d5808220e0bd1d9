/*
 * Message asking the project tree to remove a communication node by component UId.
 */
using System;

namespace BrariTix.Infrastructure.Adapters.Messages.ProjectTree;

internal sealed class RemoveCommunicationFromTree(Guid componentUId)
{
    internal Guid ComponentUId { get; } = componentUId;
}
