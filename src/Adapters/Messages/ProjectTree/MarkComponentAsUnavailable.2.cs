/*
 * An immutable message pairing a component id with a ProjectTreeNodeError, both stored without
 * null or empty checks.
 */
using System;

namespace BrariTix.Infrastructure.Adapters.Messages.ProjectTree;

internal sealed class MarkComponentAsUnavailable
{
	public MarkComponentAsUnavailable(Guid componentUId, ProjectTreeNodeError error)
	{
		ComponentUId = componentUId;
		Error = error;
	}

	internal Guid ComponentUId { get; }
	internal ProjectTreeNodeError Error { get; }
}
