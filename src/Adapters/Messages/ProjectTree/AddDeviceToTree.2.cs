/*
 * An immutable holder for a component id, instance and modification names, two plugin URNs and a
 * connection-settings id. The constructor stores each value as given and does not check any of
 * them. The values are then read through get-only properties.
 */
using System;
using System.Collections.Immutable;
using UniformResourceName;

namespace BrariTix.Infrastructure.Adapters.Messages.ProjectTree;

internal sealed class AddDeviceToTree
{
    /// <summary>
    /// Internal, so only this assembly can build the message.
    /// </summary>
    internal AddDeviceToTree(Guid componentUId, string instanceName, string modificationName, Urn pluginUrn, Urn connectionSettingsPluginUrn, Guid connectionSettingsUId)
    {
        ComponentUId = componentUId;
        InstanceName = instanceName;
        ModificationName = modificationName;
        PluginUrn = pluginUrn;
        ConnectionSettingsPluginUrn = connectionSettingsPluginUrn;
        ConnectionSettingsUId = connectionSettingsUId;
    }

    internal Guid ComponentUId { get; }
    internal string InstanceName { get; }
    internal string ModificationName { get; }
    public Urn PluginUrn { get; }
    public Urn ConnectionSettingsPluginUrn { get; }
    public Guid ConnectionSettingsUId { get; }
}
