/*
 * Closes the editor tab whose id is DocumentId; ForceClose skips the save question.
 */
namespace Application.Messages.DocumentDock;

public sealed class CloseDocument
{
    public CloseDocument(string documentId, bool forceClose = false)
    {
        DocumentId = documentId;
        ForceClose = forceClose;
    }

    public string DocumentId { get; }
    public bool ForceClose { get; }
}
