/*
 * A component of an opened project is being read.
 */
using UniformResourceName;

namespace ProjectTree.Messages.Events;

/// <summary>
/// Carries only identifiers, the name and the plug-in URN, whereas ComponentOpenedEvent carries the
/// whole ProjectComponent; ParentComponentUId tells subscribers which existing component the new
/// one belongs under.
/// </summary>
public sealed class ComponentOpeningStartedEvent
{
    public ComponentOpeningStartedEvent(Guid componentUId, Guid parentComponentUId, string name, Urn pluginUrn)
    {
        ComponentUId = componentUId;
        ParentComponentUId = parentComponentUId;
        Name = name;
        PluginUrn = pluginUrn;
    }

    public Guid ComponentUId { get; }
    public Guid ParentComponentUId { get; }
    public string Name { get; }
    public Urn PluginUrn { get; }
}
