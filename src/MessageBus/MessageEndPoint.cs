/*
 * Base class of the parts that receive bus messages. A subclass registers its command and event
 * handlers in its constructor; InProcessMessageBus.Connect then subscribes them. A handler's
 * exception goes to UnhandledError, which by default hands it back to the sender.
 */
namespace MessageBus;

public abstract class MessageEndPoint
{
    private readonly List<Registration> _registrations = [];

    public virtual Task UnhandledError(Exception exception) => Task.FromException(exception);

    protected void RegisterCommandHandler<TCommand>(Func<TCommand, Task> handler) =>
        _registrations.Add(new(typeof(TCommand), true, Guard(handler)));

    protected void RegisterEventHandler<TEvent>(Func<TEvent, Task> handler) =>
        _registrations.Add(new(typeof(TEvent), false, Guard(handler)));

    internal IReadOnlyList<Registration> Registrations => _registrations;

    private Func<object, Task> Guard<TMessage>(Func<TMessage, Task> handler)
    {
        ArgumentNullException.ThrowIfNull(handler);
        return async message =>
        {
            try
            {
                await handler((TMessage)message);
            }
            catch (Exception exception)
            {
                await UnhandledError(exception);
            }
        };
    }

    internal sealed record Registration(Type MessageType, bool IsCommand, Func<object, Task> Handle);
}
