/*
 * Releases every forced variable.
 */
using MessageBus;

namespace OnlineMode.Messages.Commands;

public sealed class UnforceAllVariablesCommand : Command
{
}
