/*
 * Message setting or clearing the error shown on a project tree item. The constructor is private,
 * so instances come only from the two factories. WithError attaches a ProjectTreeNodeError, and
 * AsFixed leaves Error null, which is how the receiver tells a cleared error apart.
 */
using System;

namespace BrariTix.Infrastructure.Adapters.Messages.ProjectTree;

public sealed class UpdateProjectTreeItemError
{
    public Guid ComponentUId { get; }
    public ProjectTreeNodeError? Error { get; }

    private UpdateProjectTreeItemError(Guid componentUId, ProjectTreeNodeError? error = null)
    {
        ComponentUId = componentUId;
        Error = error;

    }

    /// <summary>
    /// The error argument is stored unchecked, so a null here produces the same message as AsFixed.
    /// </summary>
    public static UpdateProjectTreeItemError WithError(Guid componentUId, ProjectTreeNodeError error)
    {
        return new UpdateProjectTreeItemError(componentUId, error);
    }

    public static UpdateProjectTreeItemError AsFixed(Guid componentUId)
    {
        return new UpdateProjectTreeItemError(componentUId);
    }
}
