/*
 * Notifies the server that a document changed, pairing its URI and new version with a list of
 * content changes. Changes is serialized as "contentChanges", and each change event here carries
 * only text, which the protocol treats as the full new content.
 */
using System.Collections.Immutable;
using System.Text.Json.Serialization;

namespace BrariTix.Infrastructure.Adapters.LanguageServer.Messages
{
    internal sealed class DidChangeTextDocumentParams
    {
        [JsonInclude]
        [JsonPropertyName("textDocument")]
        internal VersionedTextDocumentIdentifier TextDocument { get; }

        [JsonInclude]
        [JsonPropertyName("contentChanges")]
        internal ImmutableArray<TextDocumentContentChangeEvent> Changes { get; }

        internal DidChangeTextDocumentParams(
            VersionedTextDocumentIdentifier textDocument,
            ImmutableArray<TextDocumentContentChangeEvent> changes)
        {
            TextDocument = textDocument;
            Changes = changes;
        }
    }
}
