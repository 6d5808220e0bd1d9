/*
 * Adds a version number to a document identifier, so change notifications can state which revision
 * of the document the changes lead to.
 */
using System.Text.Json.Serialization;

namespace BrariTix.Infrastructure.Adapters.LanguageServer.Messages
{
    internal sealed class VersionedTextDocumentIdentifier : TextDocumentIdentifier
    {
        [JsonInclude]
        [JsonPropertyName("version")]
        internal int Version { get; }

        internal VersionedTextDocumentIdentifier(string uri, int version) : base(uri)
        {
            Version = version;
        }
    }
}
