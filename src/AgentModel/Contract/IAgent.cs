/*
 * The asynchronous agent contracts. Send queues a message on the agent's mailbox and completes
 * once the message is queued, not once it is handled. Stop closes the mailbox and returns a handle
 * whose task ends after every queued message has been handled.
 */
namespace AgentModel.Contract;

public interface IAgent
{
    Task Send(object message);

    StopWaiting Stop();

    string? Name { get; }
}

public interface IAgent<TMessage>
{
    Task Send(TMessage message);

    StopWaiting Stop();

    string? Name { get; }
}
