/* A completion item as the proxy hands it on, with the image chosen by its kind. */
using System.Collections.Immutable;

namespace LanguageServerProxy.Messages.Completion;

public sealed record CompletionItem(
    string Label,
    string? LabelDetail,
    string? LabelDescription,
    CompletionItemKind? Kind,
    ImmutableArray<CompletionItemTag> Tags,
    string Detail,
    string Documentation,
    bool? Preselect,
    string InsertText,
    InsertTextFormat? InsertTextFormat,
    InsertTextMode? InsertTextMode,
    TextEdit? TextEdit,
    ImmutableArray<TextEdit>? AdditionalTextEdits,
    ImmutableArray<string>? CommitCharacters,
    string SortText,
    string FilterText,
    TextEditV2? TextEditV2,
    ImmutableArray<TextEditV2>? AdditionalTextEditsV2,
    string? ImageSource);
