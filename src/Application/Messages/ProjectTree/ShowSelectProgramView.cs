/*
 * Asks the project tree to let the user choose programs to link to a task; OnSuccess gets the
 * chosen program names.
 */
using FunctionalProgramming;

namespace Application.Messages.ProjectTree;

public sealed class ShowSelectProgramView
{
    public ShowSelectProgramView(string taskName, Func<FList<string>, Task> onSuccess)
    {
        TaskName = taskName;
        OnSuccess = onSuccess;
    }

    public string TaskName { get; }
    public Func<FList<string>, Task> OnSuccess { get; }
}
