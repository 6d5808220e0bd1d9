/*
 * Debugger: run on. The answer goes through the header.
 */
using MessageBus;
using MessageBus.MessageHeaders;
using OnlineMode.Messages.CommandResults;

namespace OnlineMode.Messages.Commands;

public sealed class ContinueExecutingCommand : Command
{
    public ContinueExecutingCommand(ResultHeader<ContinueExecutingResult> header)
    {
        Header = header;
    }

    public ResultHeader<ContinueExecutingResult> Header { get; }
}
