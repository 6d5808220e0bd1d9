/*
 * A library was attached. Text is the line for the output pane.
 */
namespace LibraryManager.Messages.Events;

public sealed class LibraryAttachmentCompletedEvent
{
    public LibraryAttachmentCompletedEvent(string text)
    {
        Text = text;
    }

    public string Text { get; }
}
