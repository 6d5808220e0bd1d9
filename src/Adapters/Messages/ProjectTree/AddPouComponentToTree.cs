/*
 * Describes a POU component node: its id, PouType, name, display name, plugin URN and instance
 * name. All are internal and set once.
 */
using System;
using UniformResourceName;

namespace BrariTix.Infrastructure.Adapters.Messages.ProjectTree;

internal sealed class AddPouComponentToTree
{
  internal AddPouComponentToTree(Guid componentUId, string name, string displayName,
    Urn pluginUrn, PouType type, string instanceName)
  {
    ComponentUId = componentUId;
    // Name and InstanceName come in as separate arguments and are stored separately.
    Name = name;
    DisplayName = displayName;
    PluginUrn = pluginUrn;
    Type = type;
    InstanceName = instanceName;
  }

  internal Guid ComponentUId { get; }
  internal PouType Type { get; }
  internal string Name { get; }
  internal string DisplayName { get; }
  internal Urn PluginUrn { get; }
  internal string InstanceName { get; }
}
