/* The text a completion item puts in, with the range it replaces or its insert and replace ranges. */
namespace EditorModule.MessageSystem;

public sealed record TextEdit(string NewText, Range? Range, Range? InsertRange, Range? ReplaceRange);
