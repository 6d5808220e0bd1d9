/*
 * Parameters of the initialize request that starts a language-server session: the client's process
 * id, workspace root URI, capabilities and optional client info. The constructor takes client info
 * last with a null default, so callers may omit it. ProcessId is a plain int, so it cannot be left
 * unset.
 */
using System.Text.Json.Serialization;

namespace BrariTix.Infrastructure.Adapters.LanguageServer.Messages
{
    internal sealed class InitializeParams
    {
        [JsonInclude]
        [JsonPropertyName("processId")]
        internal int ProcessId { get; }

        [JsonInclude]
        [JsonPropertyName("clientInfo")]
        internal EndPointInfo ClientInfo { get; }

        [JsonInclude]
        [JsonPropertyName("rootUri")]
        internal string RootUri { get; }

        [JsonInclude]
        [JsonPropertyName("capabilities")]
        internal ClientCapabilities ClientCapabilities { get; }

        internal InitializeParams(int processId, string rootUri,
            ClientCapabilities clientCapabilities, EndPointInfo clientInfo = null)
        {
            ProcessId = processId;
            ClientInfo = clientInfo;
            RootUri = rootUri;
            ClientCapabilities = clientCapabilities;
        }
    }
}
