/*
 * The connection to the device is being broken.
 */
namespace DeviceCommunication.Messages.Events;

public sealed class BreakConnectionStartedEvent
{
}
