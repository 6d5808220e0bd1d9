/*
 * States whether the client supports requesting semantic tokens for a whole document, serialized
 * as "full"; null leaves it unset.
 */
using System.Text.Json.Serialization;

namespace BrariTix.Infrastructure.Adapters.LanguageServer.Messages
{
    internal sealed class Requests
    {
        [JsonInclude]
        [JsonPropertyName("full")]
        internal bool? Full { get; }

        internal Requests(bool? full)
        {
            Full = full;
        }
    }
}
