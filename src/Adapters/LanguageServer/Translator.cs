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

namespace BrariTix.Infrastructure.Adapters; // outside the namespace whose class LanguageServerProxy hides the namespace of that name

internal static class Translator
{ 
    internal static LanguageServerProxy.Messages.Completion.CompletionItem From(CompletionItem item) =>
        new(
            item.Label,
            item.LabelDetails?.Detail,
            item.LabelDetails?.Description,
            From(item.Kind),
            item.Tags.IsDefault
                ? ImmutableArray<LanguageServerProxy.Messages.Completion.CompletionItemTag>.Empty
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

    internal static EditorModule.MessageSystem.CompletionItem From(LanguageServerProxy.Messages.Completion.CompletionItem item) =>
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

    private static LanguageServerProxy.Messages.Completion.CompletionItemKind? From(CompletionItemKind? kind) =>
        kind switch
        {
            null => null,
            CompletionItemKind.Text => LanguageServerProxy.Messages.Completion.CompletionItemKind.Text,
            CompletionItemKind.Method => LanguageServerProxy.Messages.Completion.CompletionItemKind.Method,
            CompletionItemKind.Function => LanguageServerProxy.Messages.Completion.CompletionItemKind.Function,
            CompletionItemKind.Constructor => LanguageServerProxy.Messages.Completion.CompletionItemKind.Constructor,
            CompletionItemKind.Field => LanguageServerProxy.Messages.Completion.CompletionItemKind.Field,
            CompletionItemKind.Variable => LanguageServerProxy.Messages.Completion.CompletionItemKind.Variable,
            CompletionItemKind.Class => LanguageServerProxy.Messages.Completion.CompletionItemKind.Class,
            CompletionItemKind.Interface => LanguageServerProxy.Messages.Completion.CompletionItemKind.Interface,
            CompletionItemKind.Module => LanguageServerProxy.Messages.Completion.CompletionItemKind.Module,
            CompletionItemKind.Property => LanguageServerProxy.Messages.Completion.CompletionItemKind.Property,
            CompletionItemKind.Unit => LanguageServerProxy.Messages.Completion.CompletionItemKind.Unit,
            CompletionItemKind.Value => LanguageServerProxy.Messages.Completion.CompletionItemKind.Value,
            CompletionItemKind.Enum => LanguageServerProxy.Messages.Completion.CompletionItemKind.Enum,
            CompletionItemKind.Keyword => LanguageServerProxy.Messages.Completion.CompletionItemKind.Keyword,
            CompletionItemKind.Snippet => LanguageServerProxy.Messages.Completion.CompletionItemKind.Snippet,
            CompletionItemKind.Color => LanguageServerProxy.Messages.Completion.CompletionItemKind.Color,
            CompletionItemKind.File => LanguageServerProxy.Messages.Completion.CompletionItemKind.File,
            CompletionItemKind.Reference => LanguageServerProxy.Messages.Completion.CompletionItemKind.Reference,
            CompletionItemKind.Folder => LanguageServerProxy.Messages.Completion.CompletionItemKind.Folder,
            CompletionItemKind.EnumMember => LanguageServerProxy.Messages.Completion.CompletionItemKind.EnumMember,
            CompletionItemKind.Constant => LanguageServerProxy.Messages.Completion.CompletionItemKind.Constant,
            CompletionItemKind.Struct => LanguageServerProxy.Messages.Completion.CompletionItemKind.Struct,
            CompletionItemKind.Event => LanguageServerProxy.Messages.Completion.CompletionItemKind.Event,
            CompletionItemKind.Operator => LanguageServerProxy.Messages.Completion.CompletionItemKind.Operator,
            CompletionItemKind.TypeParameter => LanguageServerProxy.Messages.Completion.CompletionItemKind.TypeParameter,
            _ => throw new NotSupportedException()
        };

    private static LanguageServerProxy.Messages.Completion.CompletionItemTag From(CompletionItemTag tag) =>
        tag switch
        {
            CompletionItemTag.Deprecated => LanguageServerProxy.Messages.Completion.CompletionItemTag.Deprecated,
            _ => throw new NotSupportedException()
        };

    private static LanguageServerProxy.Messages.Completion.InsertTextFormat? From(InsertTextFormat? format) =>
        format switch
        {
            null => null,
            InsertTextFormat.PlainText => LanguageServerProxy.Messages.Completion.InsertTextFormat.PlainText,
            InsertTextFormat.Snippet => LanguageServerProxy.Messages.Completion.InsertTextFormat.Snippet,
            _ => throw new NotSupportedException()
        };

    private static LanguageServerProxy.Messages.Completion.InsertTextMode? From(InsertTextMode? mode) =>
        mode switch
        {
            null => null,
            InsertTextMode.AsIs => LanguageServerProxy.Messages.Completion.InsertTextMode.AsIs,
            InsertTextMode.AdjustIndentation => LanguageServerProxy.Messages.Completion.InsertTextMode.AdjustIndentation,
            _ => throw new NotSupportedException()
        };

    private static LanguageServerProxy.Messages.Completion.TextEdit To(TextEdit textEdit) => 
        new(
            textEdit.Range.Start.Line,
            textEdit.Range.End.Line,
            textEdit.Range.Start.Character,
            textEdit.Range.End.Character,
            textEdit.NewText);

    private static LanguageServerProxy.Messages.Completion.TextEdit? ToNullable(TextEdit? textEdit) =>
        textEdit is null || textEdit.Range is null ? null : To(textEdit);

    private static LanguageServerProxy.Messages.Completion.TextEditV2 ToV2(TextEdit textEdit) =>
        new(textEdit.NewText, From(textEdit.Range), From(textEdit.InsertRange), From(textEdit.ReplaceRange));

    private static LanguageServerProxy.Messages.Completion.TextEditV2? ToV2Nullable(TextEdit? textEdit) =>
        textEdit is null ? null : ToV2(textEdit);

    private static LanguageServerProxy.Messages.Range? From(Range? range) =>
        range is null ? null : new LanguageServerProxy.Messages.Range(From(range.Start), From(range.End));

    private static LanguageServerProxy.Messages.Position From(Position position) =>
        new(position.Line, position.Character);

    private static EditorModule.MessageSystem.TextEdit? From(LanguageServerProxy.Messages.Completion.TextEditV2? textEdit) =>
        textEdit is null ? null : new EditorModule.MessageSystem.TextEdit(
            textEdit.Value.NewText,
            From(textEdit.Value.Range),
            From(textEdit.Value.InsertRange),
            From(textEdit.Value.ReplaceRange));

    private static EditorModule.MessageSystem.Range? From(LanguageServerProxy.Messages.Range? range) =>
        range is null ? null : new EditorModule.MessageSystem.Range(From(range.Value.Start), From(range.Value.End));

    private static EditorModule.MessageSystem.Position From(LanguageServerProxy.Messages.Position position) =>
        new(position.Line, position.Character); 
}
