/*
 * Holds a client's completion capabilities, nesting the per-item settings under the
 * "completionItem" JSON key through a get-only property fixed at construction.
 */
using System.Text.Json.Serialization;

namespace BrariTix.Infrastructure.Adapters.LanguageServer.Messages;

internal sealed class CompletionClientCapabilities
{
    [JsonInclude, JsonPropertyName("completionItem")]
    internal CompletionItemCapabilities CompletionItemCapabilities { get; }

    internal CompletionClientCapabilities(CompletionItemCapabilities completionItemCapabilities) =>
        CompletionItemCapabilities = completionItemCapabilities;
}
