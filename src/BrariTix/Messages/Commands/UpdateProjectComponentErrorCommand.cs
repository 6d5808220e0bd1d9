/*
 * Says whether a component has problems.
 */
using MessageBus;

namespace BrariTix.Messages.Commands;

/// <summary>
/// Carries only a yes-or-no flag for one component, found by its UId. The problems themselves are
/// not part of the command.
/// </summary>
public sealed class UpdateProjectComponentErrorCommand : Command
{
    public UpdateProjectComponentErrorCommand(Guid componentUId, bool hasErrors)
    {
        ComponentUId = componentUId;
        HasErrors = hasErrors;
    }

    public Guid ComponentUId { get; }
    public bool HasErrors { get; }
}
