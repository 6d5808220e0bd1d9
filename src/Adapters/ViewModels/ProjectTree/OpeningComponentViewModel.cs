/*
 * The placeholder of a component whose project file is still being read.
 */
using UniformResourceName;

namespace BrariTix.Infrastructure.Adapters.ViewModels.ProjectTree;

/// <summary>
/// Every value is set once in the constructor and never changes, so this placeholder raises no
/// change notification.
/// </summary>
public sealed class OpeningComponentViewModel : ViewModelBase
{
    public OpeningComponentViewModel(Guid uid, string name, Urn pluginUrn, string? displayName, string? description)
    {
        ProjectComponentUId = uid;
        Name = name;
        PluginUrn = pluginUrn;
        DisplayName = displayName;
        Description = description;
    }

    public Guid ProjectComponentUId { get; }
    public string Name { get; }
    public Urn PluginUrn { get; }
    /// <summary>
    /// Both may be null; nothing here fills them in.
    /// </summary>
    public string? DisplayName { get; }
    public string? Description { get; }
}
