/*
 * Server capabilities read from the initialize reply: semantic-token options taken from the
 * "semanticTokensProvider" field, completion options and an untyped experimental section. The type
 * is public, but its properties are internal.
 */
using System.Text.Json.Serialization;

namespace BrariTix.Infrastructure.Adapters.LanguageServer.Messages
{
    public sealed class ServerCapabilities
    {
        [JsonInclude]
        [JsonPropertyName("semanticTokensProvider")]
        internal SemanticTokensOptions SemanticTokens { get; init; }

        [JsonInclude]
        [JsonPropertyName("experimental")]
        internal object Experimental { get; init; }

        [JsonInclude]
        [JsonPropertyName("completionProvider")]
        internal CompletionOptions CompletionProvider { get; init; }
    }
}
