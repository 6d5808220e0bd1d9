/*
 * Asks the project tree to put a placeholder for a new component in edit mode under its parent,
 * named after the template with a free number. Sender is the adding scenario that waits for the
 * commit or the cancel.
 */
using AgentModel.Contract;

namespace Application.Messages.ProjectTree;

public sealed class ShowAddingComponent
{
    public ShowAddingComponent(Guid parentComponentUId, IAgent sender, string templateName, Guid newComponentUId,
        string displayName, string targetComponentId)
    {
        ParentComponentUId = parentComponentUId;
        Sender = sender;
        TemplateName = templateName;
        NewComponentUId = newComponentUId;
        DisplayName = displayName;
        TargetComponentId = targetComponentId;
    }

    public Guid ParentComponentUId { get; }
    public IAgent Sender { get; }
    public string TemplateName { get; }
    public Guid NewComponentUId { get; }
    public string DisplayName { get; }
    public string TargetComponentId { get; }
}
