/*
 * Completion settings a language server advertises in its capabilities: which characters trigger
 * completion, which characters commit any item, and whether items can be resolved later. All are
 * nullable, so absent fields stay unset.
 */
using System.Collections.Immutable;
using System.Text.Json.Serialization;

namespace BrariTix.Infrastructure.Adapters.LanguageServer.Messages
{
    internal sealed class CompletionOptions
    {
        [JsonInclude]
        [JsonPropertyName("triggerCharacters")]
        internal ImmutableArray<string>? TriggerCharacters { get; init; }

        [JsonInclude]
        [JsonPropertyName("allCommitCharacters")]
        internal ImmutableArray<string>? AllCommitCharacters { get; init; }

        [JsonInclude]
        [JsonPropertyName("resolveProvider")]
        internal bool? ResolveProvider { get; init; }
    }
}
