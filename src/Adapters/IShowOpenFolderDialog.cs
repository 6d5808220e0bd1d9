/*
 * Shows the folder picker; gives the chosen folder or null.
 */
using Avalonia.Platform.Storage;

namespace BrariTix.Infrastructure.Adapters;

public interface IShowOpenFolderDialog
{
    Task<string?> Show(IStorageProvider storageProvider, string initialPath);
}
