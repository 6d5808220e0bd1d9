/*
 * Asks the back end for the device targets a project can be created for.
 */
using MessageBus;

namespace DeviceCommunication.Messages.Commands;

public sealed class LoadTargetsCommand : Command
{
}
