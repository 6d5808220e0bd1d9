/*
 * A device was added.
 */
using UniformResourceName;

namespace ProjectTree.Messages.Events;

/// <summary>
/// Describes a new device together with its connection settings: ConnectionSettingsUId and
/// ConnectionSettingsPluginUrn form the same Guid and URN pair that ConnectToDeviceCommand and
/// ConnectionSettingsNotAppliedEvent also carry. InstanceName and ModificationName are passed
/// through without checks.
/// </summary>
public sealed class DeviceAddedEvent
{
    public DeviceAddedEvent(Guid componentUId, string instanceName, string modificationName, Urn pluginUrn, Urn connectionSettingsPluginUrn, Guid connectionSettingsUId)
    {
        ComponentUId = componentUId;
        InstanceName = instanceName;
        ModificationName = modificationName;
        PluginUrn = pluginUrn;
        ConnectionSettingsPluginUrn = connectionSettingsPluginUrn;
        ConnectionSettingsUId = connectionSettingsUId;
    }

    public Guid ComponentUId { get; }
    public string InstanceName { get; }
    public string ModificationName { get; }
    public Urn PluginUrn { get; }
    public Urn ConnectionSettingsPluginUrn { get; }
    public Guid ConnectionSettingsUId { get; }
}
