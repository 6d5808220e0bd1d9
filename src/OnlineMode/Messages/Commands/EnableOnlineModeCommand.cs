/*
 * Asks the device to enter online mode.
 */
using MessageBus;

namespace OnlineMode.Messages.Commands;

public sealed class EnableOnlineModeCommand : Command
{
}
