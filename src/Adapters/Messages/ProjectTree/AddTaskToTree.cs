/*
 * Describes a task node that goes under the task manager whose id is given. It carries the task's
 * id, instance name, display name and plugin URN, all internal and set once.
 */
using System;
using UniformResourceName;

namespace BrariTix.Infrastructure.Adapters.Messages.ProjectTree;

internal sealed class AddTaskToTree
{
  internal AddTaskToTree(Guid componentUId, string instanceName, string displayName,
    Urn pluginUrn, Guid taskManagerUId)
  {
    ComponentUId = componentUId;
    InstanceName = instanceName;
    DisplayName = displayName;
    PluginUrn = pluginUrn;
    TaskManagerUId = taskManagerUId;
  }

  internal Guid ComponentUId { get; }
  internal string InstanceName { get; }
  internal string DisplayName { get; }
  internal Urn PluginUrn { get; }
  internal Guid TaskManagerUId { get; }
}
