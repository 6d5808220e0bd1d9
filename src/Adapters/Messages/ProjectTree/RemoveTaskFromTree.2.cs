/*
 * Message asking the project tree to remove a task node by component UId.
 */
using System;

namespace BrariTix.Infrastructure.Adapters.Messages.ProjectTree;

internal sealed class RemoveTaskFromTree(Guid componentUId)
{
    internal Guid ComponentUId { get; } = componentUId;
}
