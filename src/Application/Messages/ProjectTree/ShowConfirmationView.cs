/*
 * Asks the project tree to show a yes/no confirmation with a "don't ask again" box; OnClosed gets
 * the answer.
 */
namespace Application.Messages.ProjectTree;

public sealed class ShowConfirmationView
{
    public ShowConfirmationView(string message, bool notAskMoreState, Func<ConfirmationResult, Task> onClosed)
    {
        Message = message;
        NotAskMoreState = notAskMoreState;
        OnClosed = onClosed;
    }

    public string Message { get; }
    public bool NotAskMoreState { get; }
    public Func<ConfirmationResult, Task> OnClosed { get; }
}
