/* The completion item's kind, tag, insert-text format and insert-text mode, numbered as in the language server protocol. */
namespace LanguageServerProxy.Messages.Completion;

public enum CompletionItemKind
{
    Text = 1, Method, Function, Constructor, Field, Variable, Class, Interface, Module, Property, Unit, Value, Enum,
    Keyword, Snippet, Color, File, Reference, Folder, EnumMember, Constant, Struct, Event, Operator, TypeParameter
}

public enum CompletionItemTag
{
    Deprecated = 1
}

public enum InsertTextFormat
{
    PlainText = 1,
    Snippet = 2
}

public enum InsertTextMode
{
    AsIs = 1,
    AdjustIndentation = 2
}
