/*
 * The icons of a message box.
 */
namespace Application.Messages;

public enum MessageBoxImages
{
    None,
    Information,
    Warning,
    Error
}
