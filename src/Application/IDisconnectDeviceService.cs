/*
 * Disconnects the device, leaving online mode first when it is on.
 */
using AgentModel.Contract;

namespace Application;

public interface IDisconnectDeviceService
{
    Task Disconnect(bool isOnlineModeEnabled, IAgent replyTo);
}
