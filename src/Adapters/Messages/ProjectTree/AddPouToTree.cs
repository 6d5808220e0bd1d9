/*
 * Describes a POU node that belongs to the device whose id is given. It carries its own id, its
 * label text and the components it can connect to.
 */
using System;
using System.Collections.Immutable;
using BrariTix.Infrastructure.Adapters.ViewModels.ProjectTree;

namespace BrariTix.Infrastructure.Adapters.Messages.ProjectTree
{
	internal sealed class AddPouToTree
	{
		internal AddPouToTree(Guid componentUId, Guid deviceUId, string text,
			ImmutableArray<ConnectableComponent> connectableComponents)
		{
			ComponentUId = componentUId;
			DeviceUId = deviceUId;
			Text = text;
			// ImmutableArray keeps the connectable components fixed once the message is sent.
			ConnectableComponents = connectableComponents;
		}

		internal Guid ComponentUId { get; }
		internal string Text { get; }
		internal ImmutableArray<ConnectableComponent> ConnectableComponents { get; }
		internal Guid DeviceUId { get; }
	}
}
