/*
 * Carries one ConnectionStatus for a device view model to take on.
 */
using Application;

namespace BrariTix.Infrastructure.Adapters.Messages.ProjectTree
{
  public class UpdateDeviceViewModel
  {
    public ConnectionStatus ConnectionStatus { get; }

    public UpdateDeviceViewModel(ConnectionStatus connectionStatus)
    {
      ConnectionStatus = connectionStatus;
    }
  }
}
