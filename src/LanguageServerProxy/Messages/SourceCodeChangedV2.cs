/* The whole new text of an open document; SenderV2, when set, is the agent that receives the document's highlight tokens. */
using AgentModel.Contract;

namespace LanguageServerProxy.Messages;

public sealed class SourceCodeChangedV2 : ILanguageServerMessage
{
    public required string Content { get; init; }

    public required string Uri { get; init; }

    public IAgent? SenderV2 { get; init; }
}
