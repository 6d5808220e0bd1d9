/*
 * A function block of the project.
 */
using UniformResourceName;

namespace ProjectTree.Messages;

/// <summary>
/// Adds nothing to ProjectComponent; all five constructor values go straight to the base, and only
/// the sealed type marks the kind.
/// </summary>
public sealed class FunctionBlockComponent : ProjectComponent
{
    public FunctionBlockComponent(Guid uniqueId, string name, string displayName, Urn pluginUrn, string instanceName)
        : base(uniqueId, name, displayName, pluginUrn, instanceName)
    {
    }
}
