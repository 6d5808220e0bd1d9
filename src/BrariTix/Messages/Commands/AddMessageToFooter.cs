/*
 * Adds a line, and the stack trace of an optional exception, to the output pane.
 */
using MessageBus;

namespace BrariTix.Messages.Commands;

public sealed class AddMessageToFooter : Command
{
    public AddMessageToFooter(string message, Exception? exception = null)
    {
        Message = message;
        Exception = exception;
    }

    public string Message { get; }
    public Exception? Exception { get; }
}
