/*
 * An immutable message with a component id, the parent component's id, a name and a plugin URN.
 * The constructor stores them without any checks.
 */
using System;
using System.Collections.Immutable;
using BrariTix.Infrastructure.Adapters.ViewModels.ProjectTree;
using UniformResourceName;

namespace BrariTix.Infrastructure.Adapters.Messages.ProjectTree;

public class AddOpeningComponentToTree
{
	public AddOpeningComponentToTree(Guid componentUId, Guid parentComponentUId, string instanceName, Urn pluginUrn)
	{
		ComponentUId = componentUId;
		// The instanceName argument is exposed as Name.
		Name = instanceName;
		PluginUrn = pluginUrn;
		ParentComponentUId = parentComponentUId;
	}
	
	internal Guid ComponentUId { get; }
	internal Guid ParentComponentUId { get; }
	internal string Name { get; }
	public Urn PluginUrn { get; }
}
