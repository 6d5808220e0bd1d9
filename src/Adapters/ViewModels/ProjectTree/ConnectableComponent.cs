/*
 * A kind of component that the user can add under a container of the project tree.
 */
using UniformResourceName;

namespace BrariTix.Infrastructure.Adapters.ViewModels.ProjectTree;

public sealed class ConnectableComponent
{
    public ConnectableComponent(string displayName, Urn pluginUrn)
    {
        DisplayName = displayName;
        PluginUrn = pluginUrn;
    }

    public string DisplayName { get; }
    public Urn PluginUrn { get; }
}
