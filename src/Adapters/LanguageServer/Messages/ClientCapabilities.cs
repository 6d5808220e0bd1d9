/*
 * Holds the text-document capabilities a client declares, written to and read from JSON under the
 * "textDocument" key through a get-only property set once in the constructor.
 */
using System.Text.Json.Serialization;

namespace BrariTix.Infrastructure.Adapters.LanguageServer.Messages;

internal sealed class ClientCapabilities
{
    [JsonInclude, JsonPropertyName("textDocument")]
    internal TextDocumentClientCapabilities TextDocumentClientCapabilities { get; }

    internal ClientCapabilities(TextDocumentClientCapabilities textDocumentClientCapabilities) =>
        TextDocumentClientCapabilities = textDocumentClientCapabilities;
}
