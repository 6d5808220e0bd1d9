/*
 * A library could not be attached. Text is the line for the output pane.
 */
namespace LibraryManager.Messages.Events;

public sealed class LibraryAttachmentFailedEvent
{
    public LibraryAttachmentFailedEvent(string text)
    {
        Text = text;
    }

    public string Text { get; }
}
