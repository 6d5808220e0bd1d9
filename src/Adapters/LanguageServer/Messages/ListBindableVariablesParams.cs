/*
 * Parameters for a request that names only its target document, sent by URI under "textDocument"
 * and nothing else.
 */
using System.Text.Json.Serialization;

namespace BrariTix.Infrastructure.Adapters.LanguageServer.Messages
{
    internal sealed class ListBindableVariablesParams
    {
        [JsonInclude]
        [JsonPropertyName("textDocument")]
        internal TextDocumentIdentifier TextDocument { get; }

        internal ListBindableVariablesParams(TextDocumentIdentifier textDocument)
        {
            TextDocument = textDocument;
        }
    }
}
