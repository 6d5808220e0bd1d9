/*
 * A point in a document, given as a zero-based line and character as in the protocol; the unsigned
 * types rule out negative values.
 */
using System.Text.Json.Serialization;

namespace BrariTix.Infrastructure.Adapters.LanguageServer.Messages
{
    internal sealed class Position
    {
        [JsonInclude]
        [JsonPropertyName("line")]
        internal required uint Line { get; init; }

        [JsonInclude]
        [JsonPropertyName("character")]
        internal required uint Character { get; init; }
    }
}
