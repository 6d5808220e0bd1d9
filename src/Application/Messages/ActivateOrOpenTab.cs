/*
 * Asks the document dock to bring a component's editor tab forward or open it. OnFailure may be left out; then a failure does nothing.
 */
using FunctionalProgramming;
using UniformResourceName;

namespace Application.Messages;

public sealed class ActivateOrOpenTab
{
    public ActivateOrOpenTab(Guid projectComponentUId, Urn documentUrn, Func<Unit, Task> onSuccess, Func<Task>? onFailure = null)
    {
        ProjectComponentUId = projectComponentUId;
        DocumentUrn = documentUrn;
        OnSuccess = onSuccess;
        OnFailure = onFailure ?? (() => Task.CompletedTask);
    }

    public Guid ProjectComponentUId { get; }
    public Urn DocumentUrn { get; }
    public Func<Unit, Task> OnSuccess { get; }
    public Func<Task> OnFailure { get; }
}
