/*
 * A task was added.
 */
using UniformResourceName;

namespace ProjectTree.Messages.Events;

/// <summary>
/// TaskManagerUId links the new task to its task manager, whose own Guid TaskManagerAddedEvent
/// carries as ComponentUId; TaskRemovedEvent later names a task by a Guid called TaskComponentUId.
/// </summary>
public sealed class TaskAddedEvent
{
    public TaskAddedEvent(Guid componentUId, string instanceName, string displayName, Urn pluginUrn, Guid taskManagerUId)
    {
        ComponentUId = componentUId;
        InstanceName = instanceName;
        DisplayName = displayName;
        PluginUrn = pluginUrn;
        TaskManagerUId = taskManagerUId;
    }

    public Guid ComponentUId { get; }
    public string InstanceName { get; }
    public string DisplayName { get; }
    public Urn PluginUrn { get; }
    public Guid TaskManagerUId { get; }
}
