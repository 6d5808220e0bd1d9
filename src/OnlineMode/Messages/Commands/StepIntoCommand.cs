/*
 * Debugger: step into. The answer goes through the header.
 */
using MessageBus;
using MessageBus.MessageHeaders;
using OnlineMode.Messages.CommandResults;

namespace OnlineMode.Messages.Commands;

public sealed class StepIntoCommand : Command
{
    public StepIntoCommand(ResultHeader<StepIntoResult> header)
    {
        Header = header;
    }

    public ResultHeader<StepIntoResult> Header { get; }
}
