using System.Text.Json.Serialization;

namespace BrariTix.Infrastructure.Adapters.LanguageServer.Messages
{
    internal sealed class TextEdit
    {
        /// <summary>
        /// The range of the text document to be manipulated.
        /// </summary>
        [JsonInclude]
        [JsonPropertyName("range")]
        internal Range Range { get; init; }

        /// <summary>
        /// The string to be inserted.
        /// </summary>
        [JsonInclude]
        [JsonPropertyName("newText")]
        internal required string NewText { get; init; }

        /// <summary>
        /// The range if the insert is requested.
        /// </summary>
        [JsonInclude]
        [JsonPropertyName("insert")]
        internal Range InsertRange { get; init; }

        /// <summary>
        /// The range if the replace is requested.
        /// </summary>
        [JsonInclude]
        [JsonPropertyName("replace")]
        internal Range ReplaceRange { get; init; }
    }
}
