/* The part of an editor's text between two positions. */
namespace EditorModule.MessageSystem;

public sealed record Range(Position Start, Position End);
