/*
 * The device targets a project can be created for.
 */
using System.Collections.Immutable;

namespace ProjectTree.Messages.Events;

public sealed class TargetsLoadedEvent
{
    public TargetsLoadedEvent(ImmutableArray<TargetData> loadedTargets)
    {
        LoadedTargets = loadedTargets;
    }

    public ImmutableArray<TargetData> LoadedTargets { get; }
}
