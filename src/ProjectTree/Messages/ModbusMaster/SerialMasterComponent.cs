/*
 * A Modbus serial master, with the kinds of components it can hold.
 */
using System.Collections.Immutable;
using UniformResourceName;

namespace ProjectTree.Messages.ModbusMaster;

public sealed class SerialMasterComponent : ProjectComponent
{
    public SerialMasterComponent(Guid uniqueId, string name, string displayName, Urn pluginUrn, string instanceName, ImmutableArray<ConnectableComponentData> connectableComponents)
        : base(uniqueId, name, displayName, pluginUrn, instanceName)
    {
        ConnectableComponents = connectableComponents;
    }

    public ImmutableArray<ConnectableComponentData> ConnectableComponents { get; }
}
