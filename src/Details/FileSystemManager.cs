/*
 * The file system as the program asks it: whether a file exists.
 */

namespace BrariTix.Infrastructure.Details;

internal sealed class FileSystemManager : IFileSystemManager
{
    public bool ExistsFile(string path) => File.Exists(path);
}
