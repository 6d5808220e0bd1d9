/*
 * A Modbus slave of a device's communications, with the kinds of components it can hold.
 */
using System.Collections.Immutable;
using UniformResourceName;

namespace ProjectTree.Messages;

public sealed class ModbusSlaveComponent : ProjectComponent
{
    public ModbusSlaveComponent(Guid uniqueId, string name, string displayName, Urn pluginUrn, string instanceName, ImmutableArray<ConnectableComponentData> connectableComponents)
        : base(uniqueId, name, displayName, pluginUrn, instanceName)
    {
        ConnectableComponents = connectableComponents;
    }

    public ImmutableArray<ConnectableComponentData> ConnectableComponents { get; }
}
