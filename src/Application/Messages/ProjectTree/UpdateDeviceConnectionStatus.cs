/*
 * The device connection state for the project tree.
 */
namespace Application.Messages.ProjectTree;

public sealed class UpdateDeviceConnectionStatus
{
    public UpdateDeviceConnectionStatus(ConnectionStatus connectionStatus)
    {
        ConnectionStatus = connectionStatus;
    }

    public ConnectionStatus ConnectionStatus { get; }
}
