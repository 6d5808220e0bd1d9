/*
 * A program of the project.
 */
using UniformResourceName;

namespace ProjectTree.Messages;

/// <summary>
/// Adds no members; ComponentOf builds it for the "program" key, passing the name as instance name.
/// </summary>
public sealed class ProgramComponent : ProjectComponent
{
    public ProgramComponent(Guid uniqueId, string name, string displayName, Urn pluginUrn, string instanceName)
        : base(uniqueId, name, displayName, pluginUrn, instanceName)
    {
    }
}
