/*
 * Finds the first default project name that no file or folder in the given folder uses:
 * "Project", then "Project1", "Project2" and so on.
 */
using BrariTix.Infrastructure.Adapters;

namespace BrariTix.Infrastructure.Details;

internal sealed class FindProjectFileName : IFindProjectFileName
{
    public string FindBy(string folderPath)
    {
        var baseName = PathExtensions.DefaultProjectName;
        for (var i = 0; ; i++)
        {
            var name = i == 0 ? baseName : baseName + i;
            var path = System.IO.Path.Combine(folderPath, name);
            if (!Directory.Exists(path) && !File.Exists(path) && !File.Exists(path + PathExtensions.ProjectFileExtension))
            {
                return name;
            }
        }
    }
}
