/*
 * What the open-project scenario needs: the project file, the agent that hears the outcome and the coordinator header to complete.
 */
using AgentModel.Contract;
using AgentModel.Messages;

namespace Application;

public sealed class OpenProjectContext
{
    public OpenProjectContext(string fileName, IAgent replyTo, CompletionHeader header)
    {
        FileName = fileName;
        ReplyTo = replyTo;
        Header = header;
    }

    public string FileName { get; }
    public IAgent ReplyTo { get; }
    public CompletionHeader Header { get; }
}
