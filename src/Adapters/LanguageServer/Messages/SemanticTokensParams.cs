/*
 * Request parameters asking for a document's semantic tokens, identifying the document by URI
 * under "textDocument".
 */
using System.Collections.Immutable;
using System.Text.Json.Serialization;

namespace BrariTix.Infrastructure.Adapters.LanguageServer.Messages
{
    internal sealed class SemanticTokensParams
    {
        [JsonInclude]
        [JsonPropertyName("textDocument")]
        internal TextDocumentIdentifier TextDocument { get; }

        internal SemanticTokensParams(TextDocumentIdentifier textDocument)
        {
            TextDocument = textDocument;
        }
    }
}
