/* The file system as the program asks it. */
namespace BrariTix.Infrastructure.Details;

internal interface IFileSystemManager
{
    bool ExistsFile(string path);
}
