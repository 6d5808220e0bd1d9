/*
 * An immutable message with a component id, instance name, connectable components, plugin URN,
 * device id and optional maximum count. The internal constructor stores them all without any
 * validation.
 */
using System;
using System.Collections.Immutable;
using FunctionalProgramming;
using BrariTix.Infrastructure.Adapters.ViewModels.ProjectTree;
using UniformResourceName;

namespace BrariTix.Infrastructure.Adapters.Messages.ProjectTree;

internal sealed class AddTaskManagerToTree
{
	internal AddTaskManagerToTree(Guid componentUId, string instanceName, ImmutableArray<ConnectableComponent> connectableComponents, Urn pluginUrn, Guid deviceUId, Option<int> maxCount)
	{
		ComponentUId = componentUId;
		InstanceName = instanceName;
		PluginUrn = pluginUrn;
		DeviceUId = deviceUId;
		MaxCount = maxCount;
		ConnectableComponents = connectableComponents;
	}

	internal Guid ComponentUId { get; }
	internal string InstanceName { get; }
	/// <summary>
	/// This property, PluginUrn and DeviceUId are public; the remaining properties are internal.
	/// </summary>
	public Option<int> MaxCount { get; }
	public Urn PluginUrn { get; }
	public Guid DeviceUId { get; }
	internal ImmutableArray<ConnectableComponent> ConnectableComponents { get; }
}
