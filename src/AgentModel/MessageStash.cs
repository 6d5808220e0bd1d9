/*
 * Holds messages an agent cannot handle yet. UnstashAllTo sends them on to an agent in the order
 * they were stashed and empties the stash.
 */
using AgentModel.Contract;

namespace AgentModel;

public sealed class MessageStash<TMessage>
{
    private readonly Queue<TMessage> _messages = new();

    public void Stash(TMessage message) => _messages.Enqueue(message);

    public async Task UnstashAllTo(IAgent<TMessage> agent)
    {
        while (_messages.TryDequeue(out var message))
        {
            await agent.Send(message);
        }
    }
}
