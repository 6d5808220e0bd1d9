/* The part of a document between two positions. */
namespace LanguageServerProxy.Messages;

public readonly record struct Range(Position Start, Position End);
