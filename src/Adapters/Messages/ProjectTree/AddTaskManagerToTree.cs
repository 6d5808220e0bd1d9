/*
 * Describes a task manager node for the project tree. It carries its id, instance name, plugin URN
 * and owning device id, with its connectable components in an immutable array.
 */
using System;
using System.Collections.Immutable;
using BrariTix.Infrastructure.Adapters.ViewModels.ProjectTree;
using UniformResourceName;

namespace BrariTix.Infrastructure.Adapters.Messages.ProjectTree
{
	internal sealed class AddTaskManagerToTree
	{
		internal AddTaskManagerToTree(Guid componentUId, string instanceName,
			ImmutableArray<ConnectableComponent> connectableComponents, Urn pluginUrn, Guid deviceUId)
		{
			ComponentUId = componentUId;
			InstanceName = instanceName;
			PluginUrn = pluginUrn;
			DeviceUId = deviceUId;
			ConnectableComponents = connectableComponents;
		}

		internal Guid ComponentUId { get; }
		internal string InstanceName { get; }
		internal ImmutableArray<ConnectableComponent> ConnectableComponents { get; }
		/// <summary>
		/// PluginUrn and DeviceUId are public, while the other members stay internal.
		/// </summary>
		public Urn PluginUrn { get; }
		public Guid DeviceUId { get; }
	}
}
