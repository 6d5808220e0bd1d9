/*
 * Asks for the component list of the running program; OnLoaded gets it.
 */
using System.Collections.Immutable;
using Application.BoundaryObjects;

namespace Application.Messages;

public sealed class LoadApplicationInfo
{
    public LoadApplicationInfo(Func<ImmutableArray<ApplicationComponentData>, Task> onLoaded)
    {
        OnLoaded = onLoaded;
    }

    public Func<ImmutableArray<ApplicationComponentData>, Task> OnLoaded { get; }
}
