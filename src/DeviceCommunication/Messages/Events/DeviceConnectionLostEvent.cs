/*
 * The device stopped answering.
 */
namespace DeviceCommunication.Messages.Events;

public sealed class DeviceConnectionLostEvent
{
    public DeviceConnectionLostEvent(string ipAddress)
    {
        IpAddress = ipAddress;
    }

    /// <summary>
    /// Set once in the constructor; names the device that stopped answering.
    /// </summary>
    public string IpAddress { get; }
}
