/* Where an editor's text lives: a channel of a project component. */
namespace EditorModule.MessageSystem;

public sealed record ChannelLocation(Guid ComponentId, string ComponentName, string ChannelId);
