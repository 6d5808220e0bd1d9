/*
 * Asks the main window to show a progress window for an operation.
 */
using MessageBus;

namespace BrariTix.Messages.Commands;

public sealed class ShowOperationProgressWindowCommand : Command
{
    public ShowOperationProgressWindowCommand(Guid operationId, string message)
    {
        OperationId = operationId;
        Message = message;
    }

    public Guid OperationId { get; }
    public string Message { get; }
}
