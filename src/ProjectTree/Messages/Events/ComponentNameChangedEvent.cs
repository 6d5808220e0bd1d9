/*
 * A component was renamed.
 */
namespace ProjectTree.Messages.Events;

/// <summary>
/// Carries the whole changed ProjectComponent rather than a Guid and name, so subscribers read its
/// current fields directly.
/// </summary>
public sealed class ComponentNameChangedEvent
{
    public ComponentNameChangedEvent(ProjectComponent changedComponent)
    {
        ChangedComponent = changedComponent;
    }

    public ProjectComponent ChangedComponent { get; }
}
