/*
 * The answer to a ShowMessageView: its header, the result (null when dismissed) and who answered.
 */
using AgentModel.Contract;

namespace Application.Messages;

public sealed class ShowMessageViewResult<THeader>
{
    public ShowMessageViewResult(THeader header, bool? result, IAgent sender)
    {
        Header = header;
        Result = result;
        Sender = sender;
    }

    public THeader Header { get; }
    public bool? Result { get; }
    public IAgent Sender { get; }
}
