/*
 * The button sets of a message box.
 */
namespace Application.Messages;

public enum MessageBoxButtons
{
    None,
    Ok,
    YesNo,
    YesNoCancel,
    OK = Ok
}
