/* The language server's answer to a request: the request's id and its result as raw JSON (null when the server sent none). */
using LanguageServerProxy.Messages;

namespace BrariTix.Infrastructure.Adapters.LanguageServer.Messages;

internal sealed class ResponseMessage : ILanguageServerMessage
{
    internal int Id { get; }

    internal object? Result { get; }

    internal ResponseMessage(int id, object? result)
    {
        Id = id;
        Result = result;
    }
}
