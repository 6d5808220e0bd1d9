/*
 * Polling of the device could not start: no device is defined.
 */
namespace DeviceCommunication.Messages.Events;

public sealed class StartPollingFailedEvent
{
}
