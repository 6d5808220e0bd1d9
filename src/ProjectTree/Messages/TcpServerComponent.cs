/*
 * A TCP server of a device's communications.
 */
using UniformResourceName;

namespace ProjectTree.Messages;

public sealed class TcpServerComponent : ProjectComponent
{
    public TcpServerComponent(Guid uniqueId, string name, string displayName, Urn pluginUrn, string instanceName)
        : base(uniqueId, name, displayName, pluginUrn, instanceName)
    {
    }
}
