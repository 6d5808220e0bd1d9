/*
 * A full document as sent when it is opened: URI, language id, version and complete text.
 */
using System.Text.Json.Serialization;

namespace BrariTix.Infrastructure.Adapters.LanguageServer.Messages
{
    internal sealed class TextDocumentItem
    {
        [JsonInclude]
        [JsonPropertyName("uri")]
        internal string Uri { get; }

        [JsonInclude]
        [JsonPropertyName("languageId")]
        internal string LanguageId { get; }

        [JsonInclude]
        [JsonPropertyName("version")]
        internal int Version { get; }

        [JsonInclude]
        [JsonPropertyName("text")]
        internal string Text { get; }

        /// <summary>
        /// Parameters run uri, version, text, languageId, which differs from the JSON field order;
        /// text and language id are both strings, so swapping them compiles without error.
        /// </summary>
        internal TextDocumentItem(string uri, int version, string text, string languageId)
        {
            Uri = uri;
            Version = version;
            Text = text;
            LanguageId = languageId;
        }
    }
}
