/*
 * Asks the main window to show an error notification.
 */
using MessageBus;

namespace BrariTix.Messages.Commands;

public sealed class ShowNotificationCommand : Command
{
    public ShowNotificationCommand(string message, string header)
    {
        Message = message;
        Header = header;
    }

    public string Message { get; }
    public string Header { get; }
}
