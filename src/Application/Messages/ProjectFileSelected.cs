/*
 * The project file the user chose in the open-file dialog.
 */
namespace Application.Messages;

public sealed class ProjectFileSelected
{
    public ProjectFileSelected(string fileName)
    {
        FileName = fileName;
    }

    public string FileName { get; }
}
