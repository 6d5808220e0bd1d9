/*
 * A variable has a prepared value.
 */
namespace OnlineMode.Messages.Events;

public sealed class VariablePreparedValueDiscoveredEvent
{
}
