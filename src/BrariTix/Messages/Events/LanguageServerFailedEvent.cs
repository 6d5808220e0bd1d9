/*
 * The language server stopped working.
 */
namespace BrariTix.Messages.Events;

/// <summary>
/// Unlike the commands, this event has no base class; it only holds the two error texts, fixed at
/// construction.
/// </summary>
public sealed class LanguageServerFailedEvent
{
    public LanguageServerFailedEvent(string errorMessage, string errorHeader)
    {
        ErrorMessage = errorMessage;
        ErrorHeader = errorHeader;
    }

    public string ErrorMessage { get; }
    public string ErrorHeader { get; }
}
