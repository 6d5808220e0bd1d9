/*
 * Derives from Command and adds no members, so its type alone is the message.
 */
using MessageBus;

namespace BrariTix.Infrastructure.Adapters.Messages.ProjectTree;

internal sealed class ConnectToDevice : Command
{
}
