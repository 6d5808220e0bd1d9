/*
 * Message carrying a connection status for the device view model.
 */
namespace BrariTix.Infrastructure.Adapters.Messages.ProjectTree;

public class UpdateDeviceViewModel(ConnectionStatus connectionStatus)
{
    public ConnectionStatus ConnectionStatus { get; } = connectionStatus;
}
