/*
 * Polling of the device was paused: the device is disconnected.
 */
namespace DeviceCommunication.Messages.Events;

public sealed class DevicePollingPausedEvent
{
}
