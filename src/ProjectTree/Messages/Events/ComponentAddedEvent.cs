/*
 * A component was added to the project.
 */
namespace ProjectTree.Messages.Events;

public sealed class ComponentAddedEvent
{
    public ComponentAddedEvent(ProjectComponent component)
    {
        Component = component;
    }

    public ProjectComponent Component { get; }
}
