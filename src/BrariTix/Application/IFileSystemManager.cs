/* The file system as the program asks it. */
namespace BrariTix.Application;

internal interface IFileSystemManager
{
    bool ExistsFile(string path);
}
