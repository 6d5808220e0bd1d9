/*
 * Asks the project tree whether the project changed; SaveAction gets the answer.
 */
namespace Application.Messages.ProjectTree;

public sealed class SaveProjectIfModified
{
    public SaveProjectIfModified(Func<bool, Task> saveAction)
    {
        SaveAction = saveAction;
    }

    public Func<bool, Task> SaveAction { get; }
}
