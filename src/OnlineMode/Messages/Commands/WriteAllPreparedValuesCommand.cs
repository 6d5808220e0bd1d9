/*
 * Writes every prepared value to the device. The answer goes through the header.
 */
using MessageBus;
using MessageBus.MessageHeaders;
using OnlineMode.Messages.CommandResults;

namespace OnlineMode.Messages.Commands;

public sealed class WriteAllPreparedValuesCommand : Command
{
    public WriteAllPreparedValuesCommand(ResultHeader<WriteAllPreparedValuesResult> header)
    {
        Header = header;
    }

    public ResultHeader<WriteAllPreparedValuesResult> Header { get; }
}
