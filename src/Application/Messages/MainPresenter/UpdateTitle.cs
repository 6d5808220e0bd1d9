/*
 * The project name for the window title and whether it has unsaved changes.
 */
namespace Application.Messages.MainPresenter;

public sealed class UpdateTitle
{
    public UpdateTitle(string title, bool isModified)
    {
        Title = title;
        IsModified = isModified;
    }

    public string Title { get; }
    public bool IsModified { get; }
}
