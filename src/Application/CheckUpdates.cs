/*
 * Asks the updates agent to look for updates and tell the reply agent.
 */
using AgentModel.Contract;

namespace Application;

public sealed class CheckUpdates : IUpdatesAgentMessages
{
    public CheckUpdates(IAgent replyTo)
    {
        ReplyTo = replyTo;
    }

    public IAgent ReplyTo { get; }
}
