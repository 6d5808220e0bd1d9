/*
 * Message asking the project tree to remove a POU component node by component UId.
 */
using System;

namespace BrariTix.Infrastructure.Adapters.Messages.ProjectTree;

internal sealed class RemovePouComponentFromTree(Guid componentUId)
{
    internal Guid ComponentUId { get; } = componentUId;
}
