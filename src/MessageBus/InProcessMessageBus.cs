/*
 * The in-process message bus. Connect subscribes an endpoint's handlers. A message whose exact type
 * has a command handler goes to that one handler; a Command without one fails; any other message
 * is an event and goes to every event handler registered for its type, a base class or an
 * interface of it. Send ends when the handlers it called have ended.
 */
namespace MessageBus;

public sealed class InProcessMessageBus : IMessageBus
{
    private readonly object _gate = new();
    private readonly Dictionary<Type, Func<object, Task>> _commandHandlers = [];
    private readonly List<MessageEndPoint.Registration> _eventHandlers = [];

    public void Connect(MessageEndPoint endPoint)
    {
        lock (_gate)
        {
            var commands = endPoint.Registrations.Where(registration => registration.IsCommand).ToList();
            var duplicate = commands.Find(registration => _commandHandlers.ContainsKey(registration.MessageType));
            if (duplicate is not null)
            {
                throw new InvalidOperationException($"The command {duplicate.MessageType.Name} already has a handler.");
            }

            commands.ForEach(registration => _commandHandlers.Add(registration.MessageType, registration.Handle));
            _eventHandlers.AddRange(endPoint.Registrations.Where(registration => !registration.IsCommand));
        }
    }

    public Task Send(object message)
    {
        ArgumentNullException.ThrowIfNull(message);
        Func<object, Task>? commandHandler;
        MessageEndPoint.Registration[] eventHandlers;
        lock (_gate)
        {
            _commandHandlers.TryGetValue(message.GetType(), out commandHandler);
            eventHandlers = _eventHandlers.Where(registration => registration.MessageType.IsInstanceOfType(message))
                                          .ToArray();
        }

        if (commandHandler is not null)
        {
            return commandHandler(message);
        }

        if (message is Command)
        {
            return Task.FromException(new InvalidOperationException(
                $"No handler is registered for the command {message.GetType().Name}."));
        }

        return Task.WhenAll(eventHandlers.Select(registration => registration.Handle(message)));
    }
}
