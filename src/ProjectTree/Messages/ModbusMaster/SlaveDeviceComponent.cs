/*
 * A slave device of a Modbus TCP master.
 */
using UniformResourceName;

namespace ProjectTree.Messages.ModbusMaster;

public sealed class SlaveDeviceComponent : ProjectComponent
{
    public SlaveDeviceComponent(Guid uniqueId, string name, string displayName, Urn pluginUrn, string instanceName)
        : base(uniqueId, name, displayName, pluginUrn, instanceName)
    {
    }
}
