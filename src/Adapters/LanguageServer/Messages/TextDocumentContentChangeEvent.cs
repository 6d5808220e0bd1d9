/*
 * One document change carrying only new text; with no range given, the protocol reads it as
 * replacing the whole document content.
 */
using System.Text.Json.Serialization;

namespace BrariTix.Infrastructure.Adapters.LanguageServer.Messages
{
    internal sealed class TextDocumentContentChangeEvent
    {
        [JsonInclude]
        [JsonPropertyName("text")]
        internal string Content { get; }

        internal TextDocumentContentChangeEvent(string content)
        {
            Content = content;
        }
    }
}
