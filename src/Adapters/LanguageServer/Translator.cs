/*
 * Converts completion items in two stages: from the JSON message types into the proxy's completion
 * types, and from those into the editor's message-system types. The two internal From overloads
 * are the entry points. The private helpers share the name From and are picked by overload
 * resolution on the argument type. Enum conversions map member by member and throw
 * NotSupportedException for any unlisted value, so one unexpected kind, tag, format or mode aborts
 * the whole item. The proxy item carries each text edit twice, in a flat form and a V2 form, and
 * only the V2 form is passed on to the editor.
 */
using System;
using System.Collections.Immutable;
using EditorModule.MessageSystem;
using BrariTix.Infrastructure.Properties;
using System.Linq;
using BrariTix.Infrastructure.Adapters.LanguageServer.Messages;
using CompletionItem = BrariTix.Infrastructure.Adapters.LanguageServer.Messages.CompletionItem;
using CompletionItemKind = BrariTix.Infrastructure.Adapters.LanguageServer.Messages.CompletionItemKind;
using CompletionItemTag = BrariTix.Infrastructure.Adapters.LanguageServer.Messages.CompletionItemTag;
using InsertTextFormat = BrariTix.Infrastructure.Adapters.LanguageServer.Messages.InsertTextFormat;
using InsertTextMode = BrariTix.Infrastructure.Adapters.LanguageServer.Messages.InsertTextMode;
using TextEdit = BrariTix.Infrastructure.Adapters.LanguageServer.Messages.TextEdit;
using Range = BrariTix.Infrastructure.Adapters.LanguageServer.Messages.Range;
using Position = BrariTix.Infrastructure.Adapters.LanguageServer.Messages.Position;

namespace BrariTix.Infrastructure.Adapters.LanguageServer;

internal static class Translator
{ 
    /// <summary>
    /// Builds the proxy item field by field, and also derives the editor icon from the kind. Both
    /// TextEdit and AdditionalTextEdits are converted twice: once into the flat form, and once into
    /// the V2 form that keeps the insert and replace ranges.
    /// </summary>
    internal static global::LanguageServerProxy.Messages.Completion.CompletionItem From(CompletionItem item) =>
        new(
            item.Label,
            item.LabelDetails?.Detail,
            item.LabelDetails?.Description,
            From(item.Kind),
            item.Tags.IsDefault
                ? ImmutableArray<global::LanguageServerProxy.Messages.Completion.CompletionItemTag>.Empty
                : item.Tags
                    .Select(From)
                    .ToArray()
                    .ToImmutableArray(),
            item.Detail,
            item.Documentation,
            item.Preselect,
            item.InsertText,
            From(item.InsertTextFormat),
            From(item.InsertTextMode),
            ToNullable(item.TextEdit),
            item.AdditionalTextEdits?.Select(To).ToImmutableArray(),
            item.CommitCharacters,
            item.SortText,
            item.FilterText,
            ToV2Nullable(item.TextEdit),
            item.AdditionalTextEdits?.Select(ToV2).ToImmutableArray(),
            ToImageSource(item.Kind));

    /// <summary>
    /// Only the V2 text edit is passed on. Kind, tags, insert format and mode, the flat edits,
    /// additional edits, commit characters and sort and filter text are not handed to this
    /// constructor. The kind reaches the editor only through the ImageSource chosen earlier. A
    /// missing label description becomes an empty string.
    /// </summary>
    internal static EditorModule.MessageSystem.CompletionItem From(global::LanguageServerProxy.Messages.Completion.CompletionItem item) =>
        new(
            item.Label,
            item.LabelDescription ?? string.Empty,
            item.ImageSource,
            item.LabelDetail,
            item.Detail,
            item.Documentation,
            item.Preselect,
            item.InsertText,
            From(item.TextEditV2));

    /// <summary>
    /// Maps a kind to an icon resource. Several kinds share one icon; for example, Text, Method,
    /// Constructor, Snippet and Operator all map to the construction icon. Kinds such as Module,
    /// Color or File return null, so those items get no icon. A value outside the listed members
    /// throws rather than falling back to null.
    /// </summary>
    private static string? ToImageSource(CompletionItemKind? kind) =>
        kind switch
        {
            null => null,
            CompletionItemKind.Text => Resources.CompletionItemKind_Construction,
            CompletionItemKind.Method => Resources.CompletionItemKind_Construction,
            CompletionItemKind.Function => Resources.CompletionItemKind_Program,
            CompletionItemKind.Constructor => Resources.CompletionItemKind_Construction,
            CompletionItemKind.Field => Resources.CompletionItemKind_FieldStruct,
            CompletionItemKind.Variable => Resources.CompletionItemKind_Variable,
            CompletionItemKind.Class => Resources.CompletionItemKind_Type,
            CompletionItemKind.Interface => Resources.CompletionItemKind_Type,
            CompletionItemKind.Module => null,
            CompletionItemKind.Property => Resources.CompletionItemKind_FieldStruct,
            CompletionItemKind.Unit => null,
            CompletionItemKind.Value => Resources.CompletionItemKind_Variable,
            CompletionItemKind.Enum => Resources.CompletionItemKind_Enum,
            CompletionItemKind.Keyword => Resources.CompletionItemKind_Keywords,
            CompletionItemKind.Snippet => Resources.CompletionItemKind_Construction,
            CompletionItemKind.Color => null,
            CompletionItemKind.File => null,
            CompletionItemKind.Reference => null,
            CompletionItemKind.Folder => null,
            CompletionItemKind.EnumMember => Resources.CompletionItemKind_EnumMember,
            CompletionItemKind.Constant => null,
            CompletionItemKind.Struct => Resources.CompletionItemKind_Type,
            CompletionItemKind.Event => null,
            CompletionItemKind.Operator => Resources.CompletionItemKind_Construction,
            CompletionItemKind.TypeParameter => Resources.CompletionItemKind_FieldStruct,
            _ => throw new NotSupportedException()
        };

    /// <summary>
    /// A one-to-one mapping by member name, with null kept as null. A member added to the message
    /// enum needs a case here and in ToImageSource, or converting an item of that kind throws.
    /// </summary>
    private static global::LanguageServerProxy.Messages.Completion.CompletionItemKind? From(CompletionItemKind? kind) =>
        kind switch
        {
            null => null,
            CompletionItemKind.Text => global::LanguageServerProxy.Messages.Completion.CompletionItemKind.Text,
            CompletionItemKind.Method => global::LanguageServerProxy.Messages.Completion.CompletionItemKind.Method,
            CompletionItemKind.Function => global::LanguageServerProxy.Messages.Completion.CompletionItemKind.Function,
            CompletionItemKind.Constructor => global::LanguageServerProxy.Messages.Completion.CompletionItemKind.Constructor,
            CompletionItemKind.Field => global::LanguageServerProxy.Messages.Completion.CompletionItemKind.Field,
            CompletionItemKind.Variable => global::LanguageServerProxy.Messages.Completion.CompletionItemKind.Variable,
            CompletionItemKind.Class => global::LanguageServerProxy.Messages.Completion.CompletionItemKind.Class,
            CompletionItemKind.Interface => global::LanguageServerProxy.Messages.Completion.CompletionItemKind.Interface,
            CompletionItemKind.Module => global::LanguageServerProxy.Messages.Completion.CompletionItemKind.Module,
            CompletionItemKind.Property => global::LanguageServerProxy.Messages.Completion.CompletionItemKind.Property,
            CompletionItemKind.Unit => global::LanguageServerProxy.Messages.Completion.CompletionItemKind.Unit,
            CompletionItemKind.Value => global::LanguageServerProxy.Messages.Completion.CompletionItemKind.Value,
            CompletionItemKind.Enum => global::LanguageServerProxy.Messages.Completion.CompletionItemKind.Enum,
            CompletionItemKind.Keyword => global::LanguageServerProxy.Messages.Completion.CompletionItemKind.Keyword,
            CompletionItemKind.Snippet => global::LanguageServerProxy.Messages.Completion.CompletionItemKind.Snippet,
            CompletionItemKind.Color => global::LanguageServerProxy.Messages.Completion.CompletionItemKind.Color,
            CompletionItemKind.File => global::LanguageServerProxy.Messages.Completion.CompletionItemKind.File,
            CompletionItemKind.Reference => global::LanguageServerProxy.Messages.Completion.CompletionItemKind.Reference,
            CompletionItemKind.Folder => global::LanguageServerProxy.Messages.Completion.CompletionItemKind.Folder,
            CompletionItemKind.EnumMember => global::LanguageServerProxy.Messages.Completion.CompletionItemKind.EnumMember,
            CompletionItemKind.Constant => global::LanguageServerProxy.Messages.Completion.CompletionItemKind.Constant,
            CompletionItemKind.Struct => global::LanguageServerProxy.Messages.Completion.CompletionItemKind.Struct,
            CompletionItemKind.Event => global::LanguageServerProxy.Messages.Completion.CompletionItemKind.Event,
            CompletionItemKind.Operator => global::LanguageServerProxy.Messages.Completion.CompletionItemKind.Operator,
            CompletionItemKind.TypeParameter => global::LanguageServerProxy.Messages.Completion.CompletionItemKind.TypeParameter,
            _ => throw new NotSupportedException()
        };

    /// <summary>
    /// Only Deprecated is mapped. Any other tag value throws, and since every tag of an item passes
    /// through here, the item's conversion fails.
    /// </summary>
    private static global::LanguageServerProxy.Messages.Completion.CompletionItemTag From(CompletionItemTag tag) =>
        tag switch
        {
            CompletionItemTag.Deprecated => global::LanguageServerProxy.Messages.Completion.CompletionItemTag.Deprecated,
            _ => throw new NotSupportedException()
        };

    /// <summary>
    /// Null means the format was not given and stays null. Only plain text and snippet are
    /// accepted.
    /// </summary>
    private static global::LanguageServerProxy.Messages.Completion.InsertTextFormat? From(InsertTextFormat? format) =>
        format switch
        {
            null => null,
            InsertTextFormat.PlainText => global::LanguageServerProxy.Messages.Completion.InsertTextFormat.PlainText,
            InsertTextFormat.Snippet => global::LanguageServerProxy.Messages.Completion.InsertTextFormat.Snippet,
            _ => throw new NotSupportedException()
        };

    /// <summary>
    /// Null passes through unchanged. Only AsIs and AdjustIndentation are accepted, and any other
    /// value throws.
    /// </summary>
    private static global::LanguageServerProxy.Messages.Completion.InsertTextMode? From(InsertTextMode? mode) =>
        mode switch
        {
            null => null,
            InsertTextMode.AsIs => global::LanguageServerProxy.Messages.Completion.InsertTextMode.AsIs,
            InsertTextMode.AdjustIndentation => global::LanguageServerProxy.Messages.Completion.InsertTextMode.AdjustIndentation,
            _ => throw new NotSupportedException()
        };

    /// <summary>
    /// The flat form takes start line, end line, start character, end character, in that order.
    /// Swapping these arguments would still compile but misplace edits. Only Range is read here;
    /// the insert and replace ranges are dropped.
    /// </summary>
    private static global::LanguageServerProxy.Messages.Completion.TextEdit To(TextEdit textEdit) => 
        new(
            textEdit.Range.Start.Line,
            textEdit.Range.End.Line,
            textEdit.Range.Start.Character,
            textEdit.Range.End.Character,
            textEdit.NewText);

    /// <summary>
    /// The flat form needs both endpoints, so an edit without a Range gives null here. The same
    /// edit still gets a V2 form, which may carry its insert and replace ranges instead.
    /// </summary>
    private static global::LanguageServerProxy.Messages.Completion.TextEdit? ToNullable(TextEdit? textEdit) =>
        textEdit is null || textEdit.Range is null ? null : To(textEdit);

    /// <summary>
    /// Keeps all three ranges; each one is converted on its own and may be null.
    /// </summary>
    private static global::LanguageServerProxy.Messages.Completion.TextEditV2 ToV2(TextEdit textEdit) =>
        new(textEdit.NewText, From(textEdit.Range), From(textEdit.InsertRange), From(textEdit.ReplaceRange));

    private static global::LanguageServerProxy.Messages.Completion.TextEditV2? ToV2Nullable(TextEdit? textEdit) =>
        textEdit is null ? null : ToV2(textEdit);

    /// <summary>
    /// Start and End are converted separately into the proxy's types. A null range stays null.
    /// </summary>
    private static global::LanguageServerProxy.Messages.Range? From(Range? range) =>
        range is null ? null : new global::LanguageServerProxy.Messages.Range(From(range.Start), From(range.End));

    private static global::LanguageServerProxy.Messages.Position From(Position position) =>
        new(position.Line, position.Character);

    /// <summary>
    /// The proxy's TextEditV2 is a nullable value type, so its members are read through Value after
    /// the null check.
    /// </summary>
    private static EditorModule.MessageSystem.TextEdit? From(global::LanguageServerProxy.Messages.Completion.TextEditV2? textEdit) =>
        textEdit is null ? null : new EditorModule.MessageSystem.TextEdit(
            textEdit.Value.NewText,
            From(textEdit.Value.Range),
            From(textEdit.Value.InsertRange),
            From(textEdit.Value.ReplaceRange));

    /// <summary>
    /// The proxy Range is also a nullable value type and is unwrapped through Value; its two
    /// positions become editor positions.
    /// </summary>
    private static EditorModule.MessageSystem.Range? From(global::LanguageServerProxy.Messages.Range? range) =>
        range is null ? null : new EditorModule.MessageSystem.Range(From(range.Value.Start), From(range.Value.End));

    /// <summary>
    /// Line and character are copied unchanged, with no offset applied between the two position
    /// types.
    /// </summary>
    private static EditorModule.MessageSystem.Position From(global::LanguageServerProxy.Messages.Position position) =>
        new(position.Line, position.Character); 
}
