/*
 * Signals cancellation of the running long operation (a build or a write to the device).
 */
namespace AgentModel.Contract;

public interface ICancellationAgent
{
    Task Cancel();
}
