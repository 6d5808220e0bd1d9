/*
 * Message setting or clearing the error on a project tree item's icon. WithError and AsFixed build
 * every instance through the private constructor. A null Error marks the icon's error as fixed,
 * and the component UId is not validated.
 */
using System;

namespace BrariTix.Infrastructure.Adapters.Messages.ProjectTree;

public sealed class UpdateProjectTreeItemIconError
{
    public Guid ComponentUId { get; }
    public ProjectTreeNodeError? Error { get; }

    private UpdateProjectTreeItemIconError(Guid componentUId, ProjectTreeNodeError? error = null)
    {
        ComponentUId = componentUId;
        Error = error;
    }

    public static UpdateProjectTreeItemIconError WithError(Guid componentUId, ProjectTreeNodeError error)
    {
        return new UpdateProjectTreeItemIconError(componentUId, error);
    }

    /// <summary>
    /// Passes null explicitly, giving the same result as relying on the constructor's default.
    /// </summary>
    public static UpdateProjectTreeItemIconError AsFixed(Guid componentUId)
    {
        return new UpdateProjectTreeItemIconError(componentUId, null);
    }
}
