/*
 * The UART a Modbus serial master uses.
 */
using UniformResourceName;

namespace ProjectTree.Messages.ModbusMaster;

public sealed class SerialUartComponent : ProjectComponent
{
    public SerialUartComponent(Guid uniqueId, string name, string displayName, Urn pluginUrn, string instanceName)
        : base(uniqueId, name, displayName, pluginUrn, instanceName)
    {
    }
}
