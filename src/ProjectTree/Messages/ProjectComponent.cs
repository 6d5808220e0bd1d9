/*
 * A component of the project as the back end reports it.
 */
using UniformResourceName;

namespace ProjectTree.Messages;

/// <summary>
/// Holds the values every component message shares; each is set once here and exposed read-only,
/// with no null checks.
/// </summary>
public abstract class ProjectComponent
{
    protected ProjectComponent(Guid uniqueId, string name, string displayName, Urn pluginUrn, string instanceName)
    {
        UniqueId = uniqueId;
        Name = name;
        DisplayName = displayName;
        PluginUrn = pluginUrn;
        InstanceName = instanceName;
    }

    public Guid UniqueId { get; }
    public string Name { get; }
    public string DisplayName { get; }
    /// <summary>
    /// Compared through Urn equality: identifier case-insensitively, specific string ordinally.
    /// </summary>
    public Urn PluginUrn { get; }
    public string InstanceName { get; }
}
