/*
 * An empty message class with only a parameterless constructor and no data.
 */
using AgentModel.Contract;
using ProjectTree.Messages;

namespace BrariTix.Infrastructure.Adapters.Messages.ProjectTree;

internal sealed class OpenDeviceConnectionSettings
{
	public OpenDeviceConnectionSettings()
	{
	}
}
