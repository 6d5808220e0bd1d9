/*
 * Some variables are forced.
 */
namespace OnlineMode.Messages.Events;

public sealed class ForcedOnlineVariablesDiscoveredEvent
{
}
