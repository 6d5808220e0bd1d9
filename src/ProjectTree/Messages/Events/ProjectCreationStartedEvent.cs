/*
 * Creating or opening a project started.
 */
namespace ProjectTree.Messages.Events;

public sealed class ProjectCreationStartedEvent
{
}
