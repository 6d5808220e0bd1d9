/*
 * Polling of the device started.
 */
namespace DeviceCommunication.Messages.Events;

public sealed class DevicePollingStartedEvent
{
    public DevicePollingStartedEvent(string ipAddress)
    {
        IpAddress = ipAddress;
    }

    public string IpAddress { get; }
}
