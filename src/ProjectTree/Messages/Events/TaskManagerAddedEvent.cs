/*
 * The task manager of a device was added.
 */
using System.Collections.Immutable;
using UniformResourceName;

namespace ProjectTree.Messages.Events;

/// <summary>
/// Carries the task manager's Guid, its device's Guid and, in TaskConnectableComponents, the
/// display name and plug-in URN of each kind of task that can be added under it. The constructor's
/// deviceComponentUId is stored in the property named DeviceCompoentUId, so code must read it by
/// that name.
/// </summary>
public sealed class TaskManagerAddedEvent
{
    public TaskManagerAddedEvent(Guid componentUId, string instanceName, ImmutableArray<ConnectableComponentData> taskConnectableComponents, Urn pluginUrn, Guid deviceComponentUId)
    {
        ComponentUId = componentUId;
        InstanceName = instanceName;
        TaskConnectableComponents = taskConnectableComponents;
        PluginUrn = pluginUrn;
        DeviceCompoentUId = deviceComponentUId;
    }

    public Guid ComponentUId { get; }
    public string InstanceName { get; }
    public ImmutableArray<ConnectableComponentData> TaskConnectableComponents { get; }
    public Urn PluginUrn { get; }
    public Guid DeviceCompoentUId { get; }
}
