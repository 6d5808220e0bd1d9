/* The protocol's completion trigger kind, item kind, item tag, insert-text format and insert-text mode (sent and read as numbers). */
namespace BrariTix.Infrastructure.Adapters.LanguageServer.Messages;

internal enum CompletionTriggerKind
{
    Invoked = 1,
    TriggerCharacter = 2
}

internal enum CompletionItemKind
{
    Text = 1, Method, Function, Constructor, Field, Variable, Class, Interface, Module, Property, Unit, Value, Enum,
    Keyword, Snippet, Color, File, Reference, Folder, EnumMember, Constant, Struct, Event, Operator, TypeParameter
}

internal enum CompletionItemTag
{
    Deprecated = 1
}

internal enum InsertTextFormat
{
    PlainText = 1,
    Snippet = 2
}

internal enum InsertTextMode
{
    AsIs = 1,
    AdjustIndentation = 2
}
