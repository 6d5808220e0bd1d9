/*
 * A configurator device was added.
 */
using UniformResourceName;

namespace ProjectTree.Messages.Events;

/// <summary>
/// Every value is stored exactly as given, with no checks, so null strings or an empty Guid reach
/// all subscribers unchanged; the plug-in URN here is simply named Urn.
/// </summary>
public sealed class ConfiguratorDeviceAddedEvent
{
    public ConfiguratorDeviceAddedEvent(Guid componentUId, string instanceName, string displayName, Urn urn)
    {
        ComponentUId = componentUId;
        InstanceName = instanceName;
        DisplayName = displayName;
        Urn = urn;
    }

    public Guid ComponentUId { get; }
    public string InstanceName { get; }
    public string DisplayName { get; }
    public Urn Urn { get; }
}
