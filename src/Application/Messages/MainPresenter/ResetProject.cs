/*
 * Clears the main window's project state; OnReset runs afterwards.
 */
namespace Application.Messages.MainPresenter;

public sealed class ResetProject
{
    public ResetProject(Func<Task> onReset)
    {
        OnReset = onReset;
    }

    public Func<Task> OnReset { get; }
}
