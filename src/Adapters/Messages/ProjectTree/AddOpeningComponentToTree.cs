/*
 * Describes a component node to add under the parent node whose id is given, together with its
 * plugin URN.
 */
using UniformResourceName;
using System;

namespace BrariTix.Infrastructure.Adapters.Messages.ProjectTree;

public class AddOpeningComponentToTree
{
  internal Guid ComponentUId { get; }
  internal Guid ParentComponentUId { get; }
  internal string Name { get; }
  public Urn PluginUrn { get; }

  public AddOpeningComponentToTree(Guid componentUId, Guid parentComponentUId, string instanceName, Urn pluginUrn)
  {
    ComponentUId = componentUId;
    // The instanceName argument is stored under the property Name.
    Name = instanceName;
    PluginUrn = pluginUrn;
    ParentComponentUId = parentComponentUId;
  }
}
