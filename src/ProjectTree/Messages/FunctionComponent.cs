/*
 * A function of the project.
 */
using UniformResourceName;

namespace ProjectTree.Messages;

/// <summary>
/// Like FunctionBlockComponent, only its type sets it apart, so subscribers to
/// PouComponentAddedEvent tell the kinds apart by type tests.
/// </summary>
public sealed class FunctionComponent : ProjectComponent
{
    public FunctionComponent(Guid uniqueId, string name, string displayName, Urn pluginUrn, string instanceName)
        : base(uniqueId, name, displayName, pluginUrn, instanceName)
    {
    }
}
