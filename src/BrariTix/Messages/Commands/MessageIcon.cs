/*
 * The icon a back-end message asks for.
 */
namespace BrariTix.Messages.Commands;

public enum MessageIcon
{
    None,
    Warning,
    Error
}
