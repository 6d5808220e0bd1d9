/*
 * A library could not be detached. Text is the line for the output pane.
 */
namespace LibraryManager.Messages.Events;

public sealed class LibraryDetachmentFailedEvent
{
    public LibraryDetachmentFailedEvent(string text)
    {
        Text = text;
    }

    public string Text { get; }
}
