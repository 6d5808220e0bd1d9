/* A JSON-RPC notification, sent to the language server or received from it. */
using System.Text.Json.Serialization;
using LanguageServerProxy.Messages;

namespace BrariTix.Infrastructure.Adapters.LanguageServer.Messages;

internal sealed class NotificationMessage : ILanguageServerMessage
{
    [JsonInclude, JsonPropertyName("jsonrpc")]
    internal string JsonRpcVersion => "2.0";

    [JsonInclude, JsonPropertyName("method")]
    internal string Method { get; }

    [JsonInclude, JsonPropertyName("params")]
    internal object? Parameters { get; }

    internal NotificationMessage(string method, object? parameters)
    {
        Method = method;
        Parameters = parameters;
    }
}
