/*
 * A library was detached. Text is the line for the output pane.
 */
namespace LibraryManager.Messages.Events;

public sealed class LibraryDetachmentCompletedEvent
{
    public LibraryDetachmentCompletedEvent(string text)
    {
        Text = text;
    }

    public string Text { get; }
}
