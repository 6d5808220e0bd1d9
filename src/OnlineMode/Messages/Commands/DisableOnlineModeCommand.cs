/*
 * Asks the device to leave online mode. The answer goes through the header.
 */
using MessageBus;
using MessageBus.MessageHeaders;
using OnlineMode.Messages.CommandResults;

namespace OnlineMode.Messages.Commands;

public sealed class DisableOnlineModeCommand : Command
{
    public DisableOnlineModeCommand(ResultHeader<DisableOnlineModeResult> header)
    {
        Header = header;
    }

    public ResultHeader<DisableOnlineModeResult> Header { get; }
}
