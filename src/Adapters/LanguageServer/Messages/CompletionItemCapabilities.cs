/*
 * Records which completion item features a client declares, as nullable flags serialized under
 * their protocol names. Each flag is tri-state: true or false when the client states it, or null
 * when left unstated. All values are fixed at construction.
 */
using System.Text.Json.Serialization;

namespace BrariTix.Infrastructure.Adapters.LanguageServer.Messages;

internal sealed class CompletionItemCapabilities
{
    [JsonInclude, JsonPropertyName("snippetSupport")]
    internal bool? SnippetSupport { get; }

    [JsonInclude, JsonPropertyName("commitCharactersSupport")]
    internal bool? CommitCharactersSupport { get; }

    [JsonInclude, JsonPropertyName("deprecatedSupport")]
    internal bool? DeprecatedSupport { get; }

    [JsonInclude, JsonPropertyName("preselectSupport")]
    internal bool? PreselectSupport { get; }

    [JsonInclude, JsonPropertyName("insertReplaceSupport")]
    internal bool? InsertReplaceSupport { get; }

    [JsonInclude, JsonPropertyName("labelDetailsSupport")]
    internal bool? LabelDetailsSupport { get; }

    /// <summary>
    /// Every parameter defaults to null, so callers name only the flags they mean to declare.
    /// Whether null flags are written to JSON depends on the serializer options in use.
    /// </summary>
    internal CompletionItemCapabilities(
        bool? snippetSupport = null,
        bool? commitCharactersSupport = null,
        bool? deprecatedSupport = null,
        bool? preselectSupport = null,
        bool? insertReplaceSupport = null,
        bool? labelDetailsSupport = null)
    {
        SnippetSupport = snippetSupport;
        CommitCharactersSupport = commitCharactersSupport;
        DeprecatedSupport = deprecatedSupport;
        PreselectSupport = preselectSupport;
        InsertReplaceSupport = insertReplaceSupport;
        LabelDetailsSupport = labelDetailsSupport;
    }
}
