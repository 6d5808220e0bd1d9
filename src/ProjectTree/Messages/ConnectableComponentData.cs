/*
 * A kind of component that can be added under a container: its display name and plug-in.
 */
using UniformResourceName;

namespace ProjectTree.Messages;

public sealed class ConnectableComponentData
{
    public ConnectableComponentData(string displayName, Urn pluginUrn)
    {
        DisplayName = displayName;
        PluginUrn = pluginUrn;
    }

    public string DisplayName { get; }
    public Urn PluginUrn { get; }
}
