/* A completion item as the editor shows it. */
namespace EditorModule.MessageSystem;

public sealed record CompletionItem(
    string Label,
    string LabelDescription,
    string? ImageSource,
    string? LabelDetail,
    string Detail,
    string Documentation,
    bool? Preselect,
    string InsertText,
    TextEdit? TextEdit);
