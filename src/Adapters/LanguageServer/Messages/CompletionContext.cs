/*
 * Carries the Language Server Protocol completion context, which tells the server how a completion
 * request was triggered; CompletionParams holds it as an optional part.
 */
using System.Text.Json.Serialization;

namespace BrariTix.Infrastructure.Adapters.LanguageServer.Messages
{
    internal sealed class CompletionContext
    {
        [JsonInclude]
        [JsonPropertyName("triggerKind")]
        internal CompletionTriggerKind TriggerKind { get; }

        [JsonInclude]
        [JsonPropertyName("triggerCharacter")]
        internal string TriggerCharacter { get; }

        /// <summary>
        /// The trigger character defaults to null, for triggers that are not a typed character.
        /// </summary>
        internal CompletionContext(CompletionTriggerKind triggerKind, 
            string triggerCharacter = null)
        {
            TriggerKind = triggerKind;
            TriggerCharacter = triggerCharacter;
        }
    }
}
