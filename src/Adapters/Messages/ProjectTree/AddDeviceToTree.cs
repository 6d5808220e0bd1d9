/*
 * Describes a device node for the project tree. It carries the device's component id, instance
 * name and modification name, its plugin URN, and the URN and id of its connection settings.
 */
using System;
using UniformResourceName;

namespace BrariTix.Infrastructure.Adapters.Messages.ProjectTree
{
  internal sealed class AddDeviceToTree
  {
    internal AddDeviceToTree(Guid componentUId, string instanceName, string modificationName,
      Urn pluginUrn, Urn connectionSettingsPluginUrn, Guid connectionSettingsUId)
    {
      ComponentUId = componentUId;
      InstanceName = instanceName;
      ModificationName = modificationName;
      PluginUrn = pluginUrn;
      ConnectionSettingsPluginUrn = connectionSettingsPluginUrn;
      ConnectionSettingsUId = connectionSettingsUId;
    }

    internal Guid ComponentUId { get; }
    internal string InstanceName { get; }
    internal string ModificationName { get; }
    /// <summary>
    /// Unlike the id and name members, the URN and connection-settings members are public.
    /// </summary>
    public Urn PluginUrn { get; }
    public Urn ConnectionSettingsPluginUrn { get; }
    public Guid ConnectionSettingsUId { get; }
  }
}
