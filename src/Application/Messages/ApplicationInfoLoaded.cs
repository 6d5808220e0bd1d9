/*
 * The component list of the running program, for the about window.
 */
using System.Collections.Immutable;
using Application.BoundaryObjects;

namespace Application.Messages;

public sealed class ApplicationInfoLoaded
{
    public ApplicationInfoLoaded(ImmutableArray<ApplicationComponentData> componentsInfo)
    {
        ComponentsInfo = componentsInfo;
    }

    public ImmutableArray<ApplicationComponentData> ComponentsInfo { get; }
}
