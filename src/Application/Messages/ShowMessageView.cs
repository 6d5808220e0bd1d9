/*
 * Asks the main window to show a yes/no question; the answer goes back to Sender with the same header.
 */
using AgentModel.Contract;

namespace Application.Messages;

public sealed class ShowMessageView<THeader>
{
    public ShowMessageView(string message, IAgent sender, THeader header)
    {
        Message = message;
        Sender = sender;
        Header = header;
    }

    public string Message { get; }
    public IAgent Sender { get; }
    public THeader Header { get; }
}
