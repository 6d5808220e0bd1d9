/*
 * No variable is forced any more.
 */
namespace OnlineMode.Messages.Events;

public sealed class AllVariablesUnforcedEvent
{
}
