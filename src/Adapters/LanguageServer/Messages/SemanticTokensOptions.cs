/*
 * Server-side semantic-token settings, holding only the required legend that gives token numbers
 * their names.
 */
using System.Text.Json.Serialization;

namespace BrariTix.Infrastructure.Adapters.LanguageServer.Messages
{
    internal sealed class SemanticTokensOptions
    {
        [JsonInclude]
        [JsonPropertyName("legend")]
        internal required SemanticTokensLegend Legend { get; init; }
    }
}
