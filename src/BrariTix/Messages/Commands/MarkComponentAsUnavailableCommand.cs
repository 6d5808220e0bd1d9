/*
 * Marks a component as unavailable in the project tree, with an error text and title.
 */
using MessageBus;

namespace BrariTix.Messages.Commands;

public sealed class MarkComponentAsUnavailableCommand : Command
{
    public MarkComponentAsUnavailableCommand(Guid componentUId, string errorMessage, string errorTitle)
    {
        ComponentUId = componentUId;
        ErrorMessage = errorMessage;
        ErrorTitle = errorTitle;
    }

    public Guid ComponentUId { get; }
    public string ErrorMessage { get; }
    public string ErrorTitle { get; }
}
