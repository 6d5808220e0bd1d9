/*
 * An immutable message identifying a tab by its id and plugin URN, both stored unchecked.
 */
using System;
using UniformResourceName;

namespace BrariTix.Infrastructure.Adapters.Messages;

internal class ShowSaveChangesView
{
	public Guid TabId { get; }
	public Urn TabPluginUrn { get; }

	public ShowSaveChangesView(Guid tabId, Urn tabPluginUrn)
	{
		TabId = tabId;
		TabPluginUrn = tabPluginUrn;
	}
}
