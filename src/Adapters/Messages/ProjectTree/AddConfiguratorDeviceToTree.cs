/*
 * Describes a configurator device node for the project tree: its component id, instance name,
 * display name and URN. All are set once at construction.
 */
using System;
using UniformResourceName;

namespace BrariTix.Infrastructure.Adapters.Messages.ProjectTree;

public class AddConfiguratorDeviceToTree
{
  public Guid ComponentUId { get; }
  public string InstanceName { get; }
  public string DisplayName { get; }
  public Urn Urn { get; }

  public AddConfiguratorDeviceToTree(Guid componentUId, string instanceName, string displayName, Urn urn)
  {
    ComponentUId = componentUId;
    InstanceName = instanceName;
    DisplayName = displayName;
    Urn = urn;
  }
}
