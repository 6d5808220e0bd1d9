/*
 * Describes one completion suggestion in Language Server Protocol JSON, with each property mapped
 * to its protocol field name. Only Label is required. Every other field is optional and init-only,
 * so an item is fixed once it is built or read back from a server response.
 */
using System.Collections.Immutable;
using System.Text.Json.Serialization;

namespace BrariTix.Infrastructure.Adapters.LanguageServer.Messages
{
    internal sealed class CompletionItem
    {
        [JsonInclude]
        [JsonPropertyName("label")]
        internal required string Label { get; init; }

        [JsonInclude]
        [JsonPropertyName("labelDetails")]
        internal CompletionItemLabelDetails LabelDetails { get; init; }

        /// <summary>
        /// Optional scalars are nullable, so an unset field stays distinct from a real value such
        /// as kind 0 or preselect false.
        /// </summary>
        [JsonInclude]
        [JsonPropertyName("kind")]
        internal CompletionItemKind? Kind { get; init; }

        /// <summary>
        /// Unlike the other collections here, Tags is not nullable, so an item created without tags
        /// holds a default ImmutableArray rather than null.
        /// </summary>
        [JsonInclude]
        [JsonPropertyName("tags")]
        internal ImmutableArray<CompletionItemTag> Tags { get; init; }

        [JsonInclude]
        [JsonPropertyName("detail")]
        internal string Detail { get; init; }

        [JsonInclude]
        [JsonPropertyName("documentation")]
        internal string Documentation { get; init; }

        [JsonInclude]
        [JsonPropertyName("preselect")]
        internal bool? Preselect { get; init; }

        [JsonInclude]
        [JsonPropertyName("sortText")]
        internal string SortText { get; init; }

        [JsonInclude]
        [JsonPropertyName("filterText")]
        internal string FilterText { get; init; }

        [JsonInclude]
        [JsonPropertyName("insertText")]
        internal string InsertText { get; init; }

        [JsonInclude]
        [JsonPropertyName("insertTextFormat")]
        internal InsertTextFormat? InsertTextFormat { get; init; }

        [JsonInclude]
        [JsonPropertyName("insertTextMode")]
        internal InsertTextMode? InsertTextMode { get; init; }

        /// <summary>
        /// In the protocol, a text edit, when present, decides what is inserted, and InsertText is
        /// then ignored.
        /// </summary>
        [JsonInclude]
        [JsonPropertyName("textEdit")]
        internal TextEdit TextEdit { get; init; }

        [JsonInclude]
        [JsonPropertyName("textEditText")]
        internal string TextEditText { get; init; }

        [JsonInclude]
        [JsonPropertyName("additionalTextEdits")]
        internal ImmutableArray<TextEdit>? AdditionalTextEdits { get; init; }

        [JsonInclude]
        [JsonPropertyName("commitCharacters")]
        internal ImmutableArray<string>? CommitCharacters { get; init; }
    }
}
