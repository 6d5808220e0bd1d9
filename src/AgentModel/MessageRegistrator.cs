/*
 * Routes each message by its type to the handler registered for that type. An exact type match
 * wins; otherwise the first registered base class or interface the message fits is used. Handlers
 * may return void or Task. A message with no handler throws UnhandledMessageException. Handlers
 * registered after the agent started are reached too.
 */
namespace AgentModel;

public sealed class MessageRegistrator
{
    private readonly string? _name;
    private readonly object _gate = new();
    private readonly List<KeyValuePair<Type, Func<object, Task>>> _handlers = [];

    public MessageRegistrator(string? name)
    {
        _name = name;
    }

    public void RegisterHandler<TMessage>(Action<TMessage> handler)
    {
        ArgumentNullException.ThrowIfNull(handler);
        Add(typeof(TMessage), message =>
        {
            handler((TMessage)message);
            return Task.CompletedTask;
        });
    }

    public void RegisterHandler<TMessage>(Func<TMessage, Task> handler)
    {
        ArgumentNullException.ThrowIfNull(handler);
        Add(typeof(TMessage), message => handler((TMessage)message) ?? Task.CompletedTask);
    }

    public Task Handle(object message)
    {
        var handler = Find(message) ?? throw new UnhandledMessageException(_name, message);
        return handler(message);
    }

    private void Add(Type messageType, Func<object, Task> handler)
    {
        lock (_gate)
        {
            if (_handlers.Exists(entry => entry.Key == messageType))
            {
                throw new InvalidOperationException($"{_name} already has a handler for {messageType.Name}.");
            }

            _handlers.Add(new(messageType, handler));
        }
    }

    private Func<object, Task>? Find(object? message)
    {
        if (message is null)
        {
            return null;
        }

        lock (_gate)
        {
            var type = message.GetType();
            foreach (var entry in _handlers)
            {
                if (entry.Key == type)
                {
                    return entry.Value;
                }
            }

            foreach (var entry in _handlers)
            {
                if (entry.Key.IsInstanceOfType(message))
                {
                    return entry.Value;
                }
            }

            return null;
        }
    }
}
