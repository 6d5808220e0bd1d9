/* A document closed in its editor. */
namespace LanguageServerProxy.Messages;

public sealed record ProgramClosedV2(string Uri) : ILanguageServerMessage;
