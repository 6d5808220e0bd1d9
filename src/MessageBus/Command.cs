/*
 * Base class of commands: a command has exactly one handler, so sending one that nobody handles
 * fails.
 */
namespace MessageBus;

public abstract class Command
{
}
