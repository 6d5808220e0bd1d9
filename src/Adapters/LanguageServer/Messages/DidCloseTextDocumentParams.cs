/*
 * Wraps the identifier of a document being closed, the single field the protocol's close
 * notification needs.
 */
using System.Text.Json.Serialization;

namespace BrariTix.Infrastructure.Adapters.LanguageServer.Messages
{
    internal sealed class DidCloseTextDocumentParams
    {
        [JsonInclude]
        [JsonPropertyName("textDocument")]
        internal TextDocumentIdentifier TextDocument { get; }

        internal DidCloseTextDocumentParams(TextDocumentIdentifier textDocument)
        {
            TextDocument = textDocument;
        }
    }
}
