/*
 * The communications folder of a device: its parent device, its place there and the kinds of components it can hold.
 */
using System.Collections.Immutable;
using UniformResourceName;

namespace ProjectTree.Messages;

public sealed class CommunicationsComponent : ProjectComponent
{
    public CommunicationsComponent(Guid uniqueId, string name, string displayName, Urn pluginUrn, string instanceName, ImmutableArray<ConnectableComponentData> connectableComponents, Guid parentUniqueId, int? parentIndex = null)
        : base(uniqueId, name, displayName, pluginUrn, instanceName)
    {
        ConnectableComponents = connectableComponents;
        ParentUniqueId = parentUniqueId;
        ParentIndex = parentIndex;
    }

    public ImmutableArray<ConnectableComponentData> ConnectableComponents { get; }
    public Guid ParentUniqueId { get; }
    public int? ParentIndex { get; }
}
