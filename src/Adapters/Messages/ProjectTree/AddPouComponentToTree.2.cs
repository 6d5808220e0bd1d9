/*
 * An immutable message holding a component id, instance and display names, a plugin URN and a
 * PouType. An internal constructor stores them without checks.
 */
using System;
using ProjectTree.Messages;
using UniformResourceName;

namespace BrariTix.Infrastructure.Adapters.Messages.ProjectTree;

internal sealed class AddPouComponentToTree
{
	internal AddPouComponentToTree(Guid componentUId, string instanceName, string displayName, Urn pluginUrn, PouType type)
	{
		ComponentUId = componentUId;
		InstanceName = instanceName;
		DisplayName = displayName;
		PluginUrn = pluginUrn;
		Type = type;
	}

	internal Guid ComponentUId { get; }
	internal PouType Type { get; }
	internal string InstanceName { get; }
	internal string DisplayName { get; }
	/// <summary>
	/// This property alone is public; the others are internal.
	/// </summary>
	public Urn PluginUrn { get; }
}
