/*
 * What a message box shows: text, buttons, icon and an optional header.
 */
namespace Application.Messages;

public sealed class MessageData
{
    public MessageData(string content, MessageBoxButtons buttons, MessageBoxImages image, string? header = null)
    {
        Content = content;
        Buttons = buttons;
        Image = image;
        Header = header;
    }

    public string Content { get; }
    public MessageBoxButtons Buttons { get; }
    public MessageBoxImages Image { get; }
    public string? Header { get; }
}
