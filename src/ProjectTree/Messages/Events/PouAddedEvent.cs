/*
 * A program organisation unit container was added to a device.
 */
using System.Collections.Immutable;

namespace ProjectTree.Messages.Events;

/// <summary>
/// Ties the new container to its device through DeviceUId and lists, as ConnectableComponentData,
/// the display name and plug-in URN of each kind of component that may be added under it, the same
/// shape CommunicationsComponent and the Modbus master components expose.
/// </summary>
public sealed class PouAddedEvent
{
    public PouAddedEvent(Guid componentUId, Guid deviceUId, string instanceName, ImmutableArray<ConnectableComponentData> connectableComponents)
    {
        ComponentUId = componentUId;
        DeviceUId = deviceUId;
        InstanceName = instanceName;
        ConnectableComponents = connectableComponents;
    }

    public Guid ComponentUId { get; }
    public Guid DeviceUId { get; }
    public string InstanceName { get; }
    public ImmutableArray<ConnectableComponentData> ConnectableComponents { get; }
}
