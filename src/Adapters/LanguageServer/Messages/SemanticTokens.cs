/*
 * A semantic-token result with an optional result id; the data array holds the tokens flattened at
 * five numbers each, as the protocol encodes them.
 */
using System.Text.Json.Serialization;

namespace BrariTix.Infrastructure.Adapters.LanguageServer.Messages
{
    internal sealed class SemanticTokens
    {
        [JsonInclude]
        [JsonPropertyName("resultId")]
        internal string ResultId { get; init; }

        [JsonInclude]
        [JsonPropertyName("data")]
        internal required uint[] Tokens { get; init; }
    }
}
