/*
 * The attached libraries could not be loaded. Text is the line for the output pane.
 */
namespace LibraryManager.Messages.Events;

public sealed class AttachedLibrariesLoadingFailedEvent
{
    public AttachedLibrariesLoadingFailedEvent(string text)
    {
        Text = text;
    }

    public string Text { get; }
}
