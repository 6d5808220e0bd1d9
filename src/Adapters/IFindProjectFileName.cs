/*
 * Finds a project name that is still free in a folder.
 */
namespace BrariTix.Infrastructure.Adapters;

public interface IFindProjectFileName
{
    string FindBy(string folderPath);
}
