/*
 * The device answers; IsApplicationRunning tells whether its program runs.
 */
namespace DeviceCommunication.Messages.Events;

public sealed class DeviceConnectedEvent
{
    public DeviceConnectedEvent(string ipAddress, bool isApplicationRunning)
    {
        IpAddress = ipAddress;
        IsApplicationRunning = isApplicationRunning;
    }

    public string IpAddress { get; }
    public bool IsApplicationRunning { get; }
}
