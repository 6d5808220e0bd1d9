/* A zero-based line and character in a document. */
namespace LanguageServerProxy.Messages;

public readonly record struct Position(uint Line, uint Character);
