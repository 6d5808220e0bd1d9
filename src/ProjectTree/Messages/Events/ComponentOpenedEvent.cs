/*
 * A component of an opened project was read.
 */
namespace ProjectTree.Messages.Events;

public sealed class ComponentOpenedEvent
{
    public ComponentOpenedEvent(ProjectComponent component)
    {
        Component = component;
    }

    public ProjectComponent Component { get; }
}
