/*
 * Holds the two optional extra strings a completion item can show beside its label, mapped to the
 * protocol's detail and description fields.
 */
using System.Text.Json.Serialization;

namespace BrariTix.Infrastructure.Adapters.LanguageServer.Messages
{
    internal sealed class CompletionItemLabelDetails
    {
        [JsonInclude]
        [JsonPropertyName("detail")]
        internal string Detail { get; init; }

        [JsonInclude]
        [JsonPropertyName("description")]
        internal string Description { get; init; }
    }
}
