/*
 * A slave device of a Modbus serial master.
 */
using UniformResourceName;

namespace ProjectTree.Messages.ModbusMaster;

public sealed class SerialSlaveComponent : ProjectComponent
{
    public SerialSlaveComponent(Guid uniqueId, string name, string displayName, Urn pluginUrn, string instanceName)
        : base(uniqueId, name, displayName, pluginUrn, instanceName)
    {
    }
}
