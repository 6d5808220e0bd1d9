/*
 * A component's editor tab was brought forward within a user scenario.
 */
using AgentModel.Messages;

namespace ProjectTree.Messages.Events;

public sealed class DocumentTabActived
{
    public DocumentTabActived(Guid componentUId, CompletionHeader header, object? sender)
    {
        ComponentUId = componentUId;
        Header = header;
        Sender = sender;
    }

    public Guid ComponentUId { get; }
    public CompletionHeader Header { get; }
    public object? Sender { get; }
}
