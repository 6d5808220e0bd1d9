/*
 * A program, function or function block was added.
 */
namespace ProjectTree.Messages.Events;

public sealed class PouComponentAddedEvent
{
    public PouComponentAddedEvent(ProjectComponent component)
    {
        Component = component;
    }

    public ProjectComponent Component { get; }
}
