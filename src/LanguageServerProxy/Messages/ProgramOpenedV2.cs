/* A document opened in an editor: its text, URI and language. */
namespace LanguageServerProxy.Messages;

public sealed record ProgramOpenedV2(string Content, string Uri, string LanguageId) : ILanguageServerMessage;
