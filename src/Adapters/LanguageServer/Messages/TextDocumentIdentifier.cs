/*
 * Names a document by URI. The class is not sealed, and the versioned identifier derives from it.
 */
using System.Text.Json.Serialization;

namespace BrariTix.Infrastructure.Adapters.LanguageServer.Messages
{
    internal class TextDocumentIdentifier
    {
        [JsonInclude]
        [JsonPropertyName("uri")]
        internal string Uri { get; }

        internal TextDocumentIdentifier(string uri)
        {
            Uri = uri;
        }
    }
}
