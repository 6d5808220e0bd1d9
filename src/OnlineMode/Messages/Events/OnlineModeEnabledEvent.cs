/*
 * The device entered online mode.
 */
namespace OnlineMode.Messages.Events;

public sealed class OnlineModeEnabledEvent
{
}
