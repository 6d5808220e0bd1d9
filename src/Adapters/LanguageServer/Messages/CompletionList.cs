/*
 * Carries one completion response: its items, plus a flag telling whether the list is incomplete,
 * both set by init and mapped to JSON names.
 */
using System.Collections.Immutable;
using System.Text.Json.Serialization;

namespace BrariTix.Infrastructure.Adapters.LanguageServer.Messages;

internal sealed class CompletionList
{
    [JsonInclude, JsonPropertyName("isIncomplete")]
    internal bool IsIncomplete { get; init; }

    [JsonInclude, JsonPropertyName("items")]
    internal ImmutableArray<CompletionItem> Items { get; init; }
}
