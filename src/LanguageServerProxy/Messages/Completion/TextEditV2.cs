/* A text edit with its range, or its insert and replace ranges. */
namespace LanguageServerProxy.Messages.Completion;

public readonly record struct TextEditV2(string NewText, Range? Range, Range? InsertRange, Range? ReplaceRange);
