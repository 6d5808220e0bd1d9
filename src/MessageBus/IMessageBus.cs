/*
 * The message bus: Send delivers a command to its one handler and an event to every subscriber.
 */
namespace MessageBus;

public interface IMessageBus
{
    Task Send(object message);
}
