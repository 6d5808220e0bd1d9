/*
 * Groups the client's document-level capabilities for synchronization, semantic tokens and
 * completion.
 */
using System.Text.Json.Serialization;

namespace BrariTix.Infrastructure.Adapters.LanguageServer.Messages
{
    internal sealed class TextDocumentClientCapabilities
    {
        [JsonInclude]
        [JsonPropertyName("synchronization")]
        internal TextDocumentSyncClientCapabilities Synchronization { get; }

        [JsonInclude]
        [JsonPropertyName("semanticTokens")]
        internal SemanticTokensClientCapabilities SemanticTokens { get; }

        [JsonInclude]
        [JsonPropertyName("completion")]
        internal CompletionClientCapabilities Completion { get; }

        /// <summary>
        /// Every part defaults to null, so a client can declare only the features it has;
        /// completion is the first constructor parameter although it is listed last among the
        /// properties.
        /// </summary>
        internal TextDocumentClientCapabilities(
            CompletionClientCapabilities completion = null,
            TextDocumentSyncClientCapabilities synchronization = null,
            SemanticTokensClientCapabilities semanticTokens = null)
        {
            Completion = completion;
            Synchronization = synchronization;
            SemanticTokens = semanticTokens;
        }
    }
}
