/*
 * A span between two positions; in the protocol the end is exclusive, so equal start and end mark
 * an empty range.
 */
using System.Text.Json.Serialization;

namespace BrariTix.Infrastructure.Adapters.LanguageServer.Messages
{
    internal sealed class Range
    {
        [JsonInclude]
        [JsonPropertyName("start")]
        internal required Position Start { get; init; }

        [JsonInclude]
        [JsonPropertyName("end")]
        internal required Position End { get; init; }
    }
}
