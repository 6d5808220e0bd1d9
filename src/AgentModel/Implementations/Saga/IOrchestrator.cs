/*
 * A multi-step operation (a saga) that a factory builds from its context; Start runs it.
 */
namespace AgentModel.Implementations.Saga;

public interface IOrchestrator
{
    Task Start();
}
