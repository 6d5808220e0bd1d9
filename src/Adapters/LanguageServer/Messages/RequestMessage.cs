/*
 * A JSON-RPC 2.0 request envelope: the protocol version, a numeric id that matches the reply to
 * the request, the method name and its parameters.
 */
using System.Text.Json.Serialization;

namespace BrariTix.Infrastructure.Adapters.LanguageServer.Messages
{
    internal readonly struct RequestMessage
    {
        [JsonInclude]
        [JsonPropertyName("jsonrpc")]
        internal readonly string JsonRpcVersion;

        [JsonInclude]
        [JsonPropertyName("id")]
        internal int Id { get; }

        [JsonInclude]
        [JsonPropertyName("method")]
        internal string Method { get; }

        /// <summary>
        /// Parameters is declared as object, so the serializer writes the fields of the runtime
        /// type, which lets any of the params classes travel here.
        /// </summary>
        [JsonInclude]
        [JsonPropertyName("params")]
        internal object Parameters { get; }

        internal RequestMessage(int id, string method, object parameters)
        {
            // Only this constructor sets the version; a default struct instance carries null
            // instead of "2.0".
            JsonRpcVersion = "2.0";
            Id = id;
            Method = method;
            Parameters = parameters;
        }
    }
}
