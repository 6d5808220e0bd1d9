/*
 * A parameterless command message derived from Command, with no fields of its own.
 */
using AgentModel.Contract;
using MessageBus;

namespace BrariTix.Infrastructure.Adapters.Messages.ProjectTree;

internal sealed class ConnectToDevice : Command
{
	public ConnectToDevice()
	{
	}
}
