/*
 * Reply to the initialize request. Only the capabilities are required; the server info may be
 * absent, and it stays internal while the capabilities are public.
 */
using System.Text.Json.Serialization;

namespace BrariTix.Infrastructure.Adapters.LanguageServer.Messages
{
    public sealed class InitializeResult
    {
        [JsonInclude]
        [JsonPropertyName("capabilities")]
        public required ServerCapabilities ServerCapabilities { get; init; }

        [JsonInclude]
        [JsonPropertyName("serverInfo")]
        internal EndPointInfo ServerInfo { get; init; }
    }
}
