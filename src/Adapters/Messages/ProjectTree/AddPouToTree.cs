/*
 * Describes a POU node that belongs to the device whose id is given. It carries its own id, its
 * instance name and the components it can connect to.
 */
using System;
using System.Collections.Immutable;
using BrariTix.Infrastructure.Adapters.ViewModels.ProjectTree;

namespace BrariTix.Infrastructure.Adapters.Messages.ProjectTree
{
	internal sealed class AddPouToTree
	{
		internal AddPouToTree(Guid componentUId, Guid deviceUId, string instanceName,
			ImmutableArray<ConnectableComponent> connectableComponents)
		{
			ComponentUId = componentUId;
			DeviceUId = deviceUId;
			InstanceName = instanceName;
			// ImmutableArray keeps the connectable components fixed once the message is sent.
			ConnectableComponents = connectableComponents;
		}

		internal Guid ComponentUId { get; }
		internal string InstanceName { get; }
		internal ImmutableArray<ConnectableComponent> ConnectableComponents { get; }
		internal Guid DeviceUId { get; }
	}
}
