/*
 * Flags telling the server which document synchronization notifications the client supports:
 * dynamic registration, will-save, will-save-wait-until and did-save.
 */
using System.Text.Json.Serialization;

namespace BrariTix.Infrastructure.Adapters.LanguageServer.Messages
{
    internal sealed class TextDocumentSyncClientCapabilities
    {
        [JsonInclude]
        [JsonPropertyName("dynamicRegistration")]
        internal bool? DynamicRegistration { get; }

        [JsonInclude]
        [JsonPropertyName("willSave")]
        internal bool? WillSave { get; }

        [JsonInclude]
        [JsonPropertyName("willSaveWaitUntil")]
        internal bool? WillSaveWaitUntil { get; }

        [JsonInclude]
        [JsonPropertyName("didSave")]
        internal bool? DidSave { get; }

        /// <summary>
        /// Each flag defaults to null, meaning not stated, so a caller sets only the ones it
        /// supports; the constructor is public even though the class is internal.
        /// </summary>
        public TextDocumentSyncClientCapabilities(
            bool? dynamicRegistration = null,
            bool? willSave = null,
            bool? willSaveWaitUntil = null,
            bool? didSave = null)
        {
            DynamicRegistration = dynamicRegistration;
            WillSave = willSave;
            WillSaveWaitUntil = willSaveWaitUntil;
            DidSave = didSave;
        }
    }
}
