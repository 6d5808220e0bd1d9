/*
 * Turns back-end data into the project tree's view data.
 */
using System.Collections.Immutable;
using ProjectTree.Messages;
using BrariTix.Infrastructure.Adapters.ViewModels.ProjectTree;

namespace BrariTix.Infrastructure.Adapters;

internal static class Translator
{
    public static ConnectableComponent From(ConnectableComponentData data) => new(data.DisplayName, data.PluginUrn);

    public static ImmutableArray<ConnectableComponent> From(IEnumerable<ConnectableComponentData> data) =>
        data.Select(From).ToImmutableArray();
}
