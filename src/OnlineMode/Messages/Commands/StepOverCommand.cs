/*
 * Debugger: step over. The answer goes through the header.
 */
using MessageBus;
using MessageBus.MessageHeaders;
using OnlineMode.Messages.CommandResults;

namespace OnlineMode.Messages.Commands;

public sealed class StepOverCommand : Command
{
    public StepOverCommand(ResultHeader<StepOverResult> header)
    {
        Header = header;
    }

    public ResultHeader<StepOverResult> Header { get; }
}
