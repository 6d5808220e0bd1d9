/*
 * A message shown on a project tree node: an error, a warning or none, with its text and title;
 * Type names which of the three it is (the tree's icon converters pick an image by it).
 */
namespace Application;

public sealed class ProjectTreeNodeMessage
{
    private ProjectTreeNodeMessage(string? message, string? title, bool isError, bool isWarning)
    {
        Message = message;
        Title = title;
        IsError = isError;
        IsWarning = isWarning;
    }

    public string? Message { get; }
    public string? Title { get; }
    public bool IsError { get; }
    public bool IsWarning { get; }
    public MessageType Type => IsError ? MessageType.Error : IsWarning ? MessageType.Warning : MessageType.Default;

    public enum MessageType { Default, Warning, Error }

    public static ProjectTreeNodeMessage AsError(string message, string? title = null) => new(message, title, true, false);
    public static ProjectTreeNodeMessage AsWarning(string message, string? title = null) => new(message, title, false, true);
    public static ProjectTreeNodeMessage AsDefault() => new(null, null, false, false);
}
