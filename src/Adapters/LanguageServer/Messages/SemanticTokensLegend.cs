/*
 * Lists the token type and modifier names a server uses. The numbers in token data are indexes
 * into these lists, and modifiers form a bit set, so bits 0b101 mean the first and third modifier.
 */
using System.Collections.Immutable;
using System.Text.Json.Serialization;

namespace BrariTix.Infrastructure.Adapters.LanguageServer.Messages
{
    internal sealed class SemanticTokensLegend
    {
        [JsonInclude]
        [JsonPropertyName("tokenTypes")]
        internal required ImmutableArray<string> TokenTypes { get; init; }

        [JsonInclude]
        [JsonPropertyName("tokenModifiers")]
        internal required ImmutableArray<string> TokenModifiers { get; init; }
    }
}
