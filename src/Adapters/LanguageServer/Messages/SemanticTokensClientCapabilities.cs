/*
 * Describes the client's semantic-token support: which request forms it makes, the token types and
 * modifiers it understands, the number formats it accepts and whether it registers dynamically.
 */
using System.Collections.Immutable;
using System.Text.Json.Serialization;

namespace BrariTix.Infrastructure.Adapters.LanguageServer.Messages
{
    internal sealed class SemanticTokensClientCapabilities
    {
        [JsonInclude]
        [JsonPropertyName("dynamicRegistration")]
        internal bool? DynamicRegistration { get; }

        [JsonInclude]
        [JsonPropertyName("requests")]
        internal Requests Requests { get; }

        [JsonInclude]
        [JsonPropertyName("tokenTypes")]
        internal ImmutableArray<string> TokenTypes { get; }

        [JsonInclude]
        [JsonPropertyName("tokenModifiers")]
        internal ImmutableArray<string> TokenModifiers { get; }

        [JsonInclude]
        [JsonPropertyName("formats")]
        internal ImmutableArray<string> Formats { get; }

        /// <summary>
        /// The constructor order differs from the property order, with dynamic registration last
        /// and defaulting to null; the three arrays are not nullable and are stored as given.
        /// </summary>
        internal SemanticTokensClientCapabilities(
            Requests requests,
            ImmutableArray<string> tokenTypes,
            ImmutableArray<string> tokenModifiers,
            ImmutableArray<string> formats,
            bool? dynamicRegistration = null)
        {
            DynamicRegistration = dynamicRegistration;
            Requests = requests;
            TokenTypes = tokenTypes;
            TokenModifiers = tokenModifiers;
            Formats = formats;
        }
    }
}
