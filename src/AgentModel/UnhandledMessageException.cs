/*
 * Thrown when an agent gets a message type it has no handler for.
 */
namespace AgentModel;

public sealed class UnhandledMessageException : Exception
{
    public UnhandledMessageException(string? agentName, object? message)
        : base($"Agent '{agentName}' has no handler for {message?.GetType().FullName ?? "a null message"}.")
    {
    }
}
