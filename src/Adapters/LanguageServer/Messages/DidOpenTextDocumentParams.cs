/*
 * Wraps the full document item, with its URI, language, version and text, that an open
 * notification sends to the server.
 */
using System.Text.Json.Serialization;

namespace BrariTix.Infrastructure.Adapters.LanguageServer.Messages
{
    internal sealed class DidOpenTextDocumentParams
    {
        [JsonInclude]
        [JsonPropertyName("textDocument")]
        internal TextDocumentItem TextDocument { get; }

        internal DidOpenTextDocumentParams(TextDocumentItem textDocument)
        {
            TextDocument = textDocument;
        }
    }
}
