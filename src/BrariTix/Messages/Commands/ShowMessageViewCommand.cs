/*
 * Asks the main window to show a message box.
 */
using MessageBus;

namespace BrariTix.Messages.Commands;

public sealed class ShowMessageViewCommand : Command
{
    public ShowMessageViewCommand(string message, MessageIcon icon, string? header = null)
    {
        Message = message;
        Icon = icon;
        Header = header;
    }

    public string Message { get; }
    public MessageIcon Icon { get; }
    public string? Header { get; }
}
