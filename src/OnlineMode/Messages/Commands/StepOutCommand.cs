/*
 * Debugger: step out. The answer goes through the header.
 */
using MessageBus;
using MessageBus.MessageHeaders;
using OnlineMode.Messages.CommandResults;

namespace OnlineMode.Messages.Commands;

public sealed class StepOutCommand : Command
{
    public StepOutCommand(ResultHeader<StepOutResult> header)
    {
        Header = header;
    }

    public ResultHeader<StepOutResult> Header { get; }
}
