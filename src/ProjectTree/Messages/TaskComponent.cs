/*
 * A task of the project.
 */
using UniformResourceName;

namespace ProjectTree.Messages;

/// <summary>
/// Adds no members; ComponentOf builds it for the "task" key, with the name as instance name.
/// </summary>
public sealed class TaskComponent : ProjectComponent
{
    public TaskComponent(Guid uniqueId, string name, string displayName, Urn pluginUrn, string instanceName)
        : base(uniqueId, name, displayName, pluginUrn, instanceName)
    {
    }
}
