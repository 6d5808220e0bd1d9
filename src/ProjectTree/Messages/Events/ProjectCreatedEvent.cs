/*
 * A project was created or opened.
 */
namespace ProjectTree.Messages.Events;

public sealed class ProjectCreatedEvent
{
    public ProjectCreatedEvent(string fileName)
    {
        FileName = fileName;
    }

    public string FileName { get; }
}
