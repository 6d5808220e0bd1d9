/*
 * Empties the project tree; OnReset runs when it is empty.
 */
namespace Application.Messages.ProjectTree;

public sealed class ResetTree
{
    public ResetTree(Action onReset)
    {
        OnReset = onReset;
    }

    public Action OnReset { get; }
}
