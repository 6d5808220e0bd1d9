/*
 * Agents for synchronous callers: Post queues a message and returns at once, so code that cannot
 * await (event handlers, for example) can still feed an agent.
 */
namespace AgentModel.Contract;

public interface ISyncAgent
{
    void Post(object message);

    StopWaiting Stop();
}

public interface ISyncAgent<TMessage>
{
    void Post(TMessage message);
}
