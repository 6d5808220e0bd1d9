/* Starts the language server: the root of the project's files, the token types the editor knows, and the callback that receives the server's legend. */
using System.Collections.Immutable;

namespace LanguageServerProxy.Messages;

public sealed record Initialize(
    string StFilesRootPath,
    ImmutableArray<string> TokenTypes,
    Func<(ImmutableArray<string> SemanticTokenTypes, ImmutableArray<string> TokenModifiers), Task> OnInitialized)
    : ILanguageServerMessage;
