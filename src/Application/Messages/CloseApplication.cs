/*
 * Asks the close-main-view service to close the program; it calls OnShutdown when the program may close.
 */
using AgentModel.Contract;

namespace Application.Messages;

public sealed class CloseApplication
{
    public CloseApplication(IAgent sender, Func<Task> onShutdown)
    {
        Sender = sender;
        OnShutdown = onShutdown;
    }

    public IAgent Sender { get; }
    public Func<Task> OnShutdown { get; }
}
