/*
 * A UART of a device's communications.
 */
using UniformResourceName;

namespace ProjectTree.Messages;

/// <summary>
/// Adds no members; ComponentOf builds it for the "uart" key, with plug-in URN urn:plugin:uart.
/// </summary>
public sealed class UartComponent : ProjectComponent
{
    public UartComponent(Guid uniqueId, string name, string displayName, Urn pluginUrn, string instanceName)
        : base(uniqueId, name, displayName, pluginUrn, instanceName)
    {
    }
}
