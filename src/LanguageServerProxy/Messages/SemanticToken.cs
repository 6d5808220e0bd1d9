/* One highlight token at an absolute line and start character, with its length, type and modifiers. */
namespace LanguageServerProxy.Messages;

public readonly record struct SemanticToken(uint Line, uint StartChar, uint Length, uint TokenType, uint TokenModifiers);
