/*
 * Asks the project tree to show a message box.
 */
namespace Application.Messages.ProjectTree;

public sealed class ShowMessageView
{
    public ShowMessageView(MessageData message)
    {
        Message = message;
    }

    public MessageData Message { get; }
}
