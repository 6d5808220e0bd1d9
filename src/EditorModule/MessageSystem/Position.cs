/* A zero-based line and character in an editor's text. */
namespace EditorModule.MessageSystem;

public sealed record Position(uint Line, uint Character);
