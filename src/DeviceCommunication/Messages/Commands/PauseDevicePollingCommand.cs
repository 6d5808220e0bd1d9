/*
 * Asks device communication to stop polling the device.
 */
using MessageBus;

namespace DeviceCommunication.Messages.Commands;

public sealed class PauseDevicePollingCommand : Command
{
}
