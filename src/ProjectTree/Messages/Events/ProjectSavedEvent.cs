/*
 * The project was saved.
 */
namespace ProjectTree.Messages.Events;

public sealed class ProjectSavedEvent
{
}
