/*
 * Sets or clears the error or warning icon of a project tree node.
 */
namespace Application.Messages.ProjectTree;

public sealed class UpdateProjectTreeItemIcon
{
    /// <summary>
    /// The constructor is private, so an instance can only come from the three factories below,
    /// each pairing the node's UId with a ProjectTreeNodeMessage of one kind.
    /// </summary>
    private UpdateProjectTreeItemIcon(Guid componentUId, ProjectTreeNodeMessage message)
    {
        ComponentUId = componentUId;
        Message = message;
    }

    public Guid ComponentUId { get; }
    public ProjectTreeNodeMessage Message { get; }

    public static UpdateProjectTreeItemIcon WithError(Guid componentUId, string message, string title) =>
        new(componentUId, ProjectTreeNodeMessage.AsError(message, title));

    public static UpdateProjectTreeItemIcon WithWarning(Guid componentUId, string message, string title) =>
        new(componentUId, ProjectTreeNodeMessage.AsWarning(message, title));

    /// <summary>
    /// AsDefault carries a message with no text or title and neither flag set, so its Type is
    /// Default; this is how an error or warning icon is cleared.
    /// </summary>
    public static UpdateProjectTreeItemIcon AsDefault(Guid componentUId) =>
        new(componentUId, ProjectTreeNodeMessage.AsDefault());
}
