/*
 * An agent that can also be asked: the question goes through the same queue as every sent
 * message, and the task ends with the answer of the ask handler registered for its type.
 */
namespace AgentModel.Contract;

public interface IReplyAgent : IAgent
{
    Task<TResult> Ask<TResult>(object message);
}
