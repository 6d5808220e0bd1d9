/*
 * An immutable message describing a task by id, instance and display names, and plugin URN. It
 * also holds the id of a task manager and an optional limit on connectable components. The
 * internal constructor copies every argument without checks.
 */
using System;
using FunctionalProgramming;
using UniformResourceName;

namespace BrariTix.Infrastructure.Adapters.Messages.ProjectTree;

internal sealed class AddTaskToTree
{
    internal AddTaskToTree(Guid componentUId, string instanceName, string displayName, Urn pluginUrn, Guid taskManagerUId, Option<int> maxConnectableComponentsCount)
    {
        ComponentUId = componentUId;
        InstanceName = instanceName;
        DisplayName = displayName;
        PluginUrn = pluginUrn;
        TaskManagerUId = taskManagerUId;
        MaxConnectableComponentsCount = maxConnectableComponentsCount;
    }

    internal Guid ComponentUId { get; }
    internal string InstanceName { get; }
    internal string DisplayName { get; }
    internal Urn PluginUrn { get; }
    /// <summary>
    /// Refers to the task manager only by Guid, not by object reference.
    /// </summary>
    internal Guid TaskManagerUId { get; }
    /// <summary>
    /// An empty Option means no limit value was supplied.
    /// </summary>
    internal Option<int> MaxConnectableComponentsCount { get; }
}
