/*
 * An immutable message with one project component id, stored unchecked, so Guid.Empty is accepted.
 */
using System;

namespace BrariTix.Infrastructure.Adapters.Messages.ProjectTree;

internal sealed class CancelAddingComponent
{
    internal CancelAddingComponent(Guid projectComponentUId)
    {
        ProjectComponentUId = projectComponentUId;
    }

    internal Guid ProjectComponentUId { get; }
}
