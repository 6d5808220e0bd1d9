/*
 * Parameters for a completion request: the document, the cursor position and an optional trigger
 * context. The context is stored in CompletionContext but written under the protocol name
 * "context", so renaming the property does not change the JSON.
 */
using System.Text.Json.Serialization;

namespace BrariTix.Infrastructure.Adapters.LanguageServer.Messages
{
    internal sealed class CompletionParams
    {
        [JsonInclude]
        [JsonPropertyName("textDocument")]
        internal TextDocumentIdentifier TextDocument { get; }

        [JsonInclude]
        [JsonPropertyName("position")]
        internal Position Position { get; }

        [JsonInclude]
        [JsonPropertyName("context")]
        internal CompletionContext CompletionContext { get; }

        internal CompletionParams(TextDocumentIdentifier textDocument, 
            Position position, CompletionContext completionContext = null)
        {
            TextDocument = textDocument;
            Position = position;
            CompletionContext = completionContext;
        }
    }
}
