/* Asks for the completion list at a place in a document; the items come back through OnCompletionReceived, a failure of the server through OnFailed. */
using System.Collections.Immutable;
using LanguageServerProxy.Messages.Completion;

namespace LanguageServerProxy.Messages;

public sealed record RequestCompletionListV2(
    uint Offset,
    uint LineNumber,
    char LastCharacterBeforeCaret,
    string Uri,
    Func<ImmutableArray<CompletionItem>, Task> OnCompletionReceived,
    Action<Exception>? OnFailed = null) : ILanguageServerMessage;
