/*
 * The device connection settings were not applied; their editor should open.
 */
using UniformResourceName;

namespace PluginsBridge.Messages.Events;

public sealed class ConnectionSettingsNotAppliedEvent
{
    public ConnectionSettingsNotAppliedEvent(Guid connectionSettingsComponentUId, Urn pluginUrn)
    {
        ConnectionSettingsComponentUId = connectionSettingsComponentUId;
        PluginUrn = pluginUrn;
    }

    public Guid ConnectionSettingsComponentUId { get; }
    public Urn PluginUrn { get; }
}
