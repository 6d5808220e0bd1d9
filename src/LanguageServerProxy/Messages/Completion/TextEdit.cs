/* A text edit given by its start and end lines and characters. */
namespace LanguageServerProxy.Messages.Completion;

public sealed record TextEdit(uint StartLine, uint EndLine, uint StartCharacter, uint EndCharacter, string NewText);
