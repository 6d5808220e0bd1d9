/*
 * An empty message class with a parameterless constructor and no data.
 */
using System.Collections.Immutable;

namespace BrariTix.Infrastructure.Adapters.Messages.Targets;

internal class LoadTarget
{
	public LoadTarget()
	{
	}

}
