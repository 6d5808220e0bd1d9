/*
 * Asks the main window to close the progress window of an operation.
 */
using MessageBus;

namespace BrariTix.Messages.Commands;

public sealed class CloseOperationProgressWindowCommand : Command
{
    public CloseOperationProgressWindowCommand(Guid operationId)
    {
        OperationId = operationId;
    }

    public Guid OperationId { get; }
}
