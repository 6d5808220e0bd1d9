/*
 * An immutable message with a component id, a device id, an instance name, an array of connectable
 * components and an optional maximum count. The internal constructor stores them all without
 * checks.
 */
using System;
using System.Collections.Immutable;
using FunctionalProgramming;
using BrariTix.Infrastructure.Adapters.ViewModels.ProjectTree;

namespace BrariTix.Infrastructure.Adapters.Messages.ProjectTree;

internal sealed class AddPouToTree
{
    internal AddPouToTree(Guid componentUId, Guid deviceUId, string instanceName, ImmutableArray<ConnectableComponent> connectableComponents, Option<int> maxCount)
	{
		ComponentUId = componentUId;
		DeviceUId = deviceUId;
        InstanceName = instanceName;
        ConnectableComponents = connectableComponents;
        MaxCount = maxCount;
	}

    internal Guid ComponentUId { get; }
    internal string InstanceName { get; }
    /// <summary>
    /// Stored as received. The constructor does not check the array's length or whether it is
    /// initialized.
    /// </summary>
    internal ImmutableArray<ConnectableComponent> ConnectableComponents { get; }
    /// <summary>
    /// Being an Option, this can hold no value at all, which is distinct from any number, 0
    /// included.
    /// </summary>
    internal Option<int> MaxCount { get; }
    internal Guid DeviceUId { get; }
}
