/*
 * Shows the open-file dialog; a cancelled dialog throws OperationCanceledException.
 */
using Avalonia.Platform.Storage;

namespace BrariTix.Infrastructure.Adapters;

public interface IShowOpenFileDialog
{
    Task<string> Show(IStorageProvider storageProvider, FilePickerFileType fileType);
}
