/*
 * The program's open-file and folder pickers on the window's storage provider. The file picker
 * throws OperationCanceledException when the user picks nothing; the folder picker then gives
 * null.
 */
using Avalonia.Platform.Storage;
using BrariTix.Infrastructure.Adapters;

namespace BrariTix.Infrastructure.Details;

internal sealed class ShowOpenFileDialog : IShowOpenFileDialog, IShowOpenFolderDialog
{
    /// <summary>
    /// At most one file, filtered to fileType.
    /// </summary>
    public async Task<string> Show(IStorageProvider storageProvider, FilePickerFileType fileType)
    {
        var files = await storageProvider.OpenFilePickerAsync(new FilePickerOpenOptions
        {
            AllowMultiple = false,
            FileTypeFilter = [fileType]
        });
        // A cancelled picker, or a picked item with no local path, throws
        // OperationCanceledException instead of returning a path.
        return files.Count > 0 && files[0].TryGetLocalPath() is { } path
            ? path
            : throw new OperationCanceledException();
    }

    async Task<string?> IShowOpenFolderDialog.Show(IStorageProvider storageProvider, string initialPath)
    {
        // initialPath may name a folder or a file. For a file its parent folder is used, so
        // "C:\Work\a.proj" starts in "C:\Work". An empty or missing folder suggests no start
        // location.
        var start = Directory.Exists(initialPath) ? initialPath : System.IO.Path.GetDirectoryName(initialPath);
        var folders = await storageProvider.OpenFolderPickerAsync(new FolderPickerOpenOptions
        {
            AllowMultiple = false,
            SuggestedStartLocation = string.IsNullOrEmpty(start) || !Directory.Exists(start)
                ? null
                : await storageProvider.TryGetFolderFromPathAsync(new Uri(start))
        });
        // Null when nothing was picked or the picked folder has no local path.
        return folders.Count > 0 ? folders[0].TryGetLocalPath() : null;
    }
}
