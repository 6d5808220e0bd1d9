/*
 * Base of the project tree nodes that stand for a project component: its id, name, plug-in,
 * availability, node and icon messages, and what the removal dialog asks.
 */
using Application;
using FunctionalProgramming;
using UniformResourceName;

namespace BrariTix.Infrastructure.Adapters.ViewModels.ProjectTree;

public abstract class NewProjectTreeItemViewModel : ViewModelBase, IRemovable
{
    protected NewProjectTreeItemViewModel(Guid projectComponentUId, string name, Option<Urn> pluginUrn, string displayName)
    {
        ProjectComponentUId = projectComponentUId;
        _name = name;
        PluginUrn = pluginUrn;
        _displayName = displayName;
    }

    public Guid ProjectComponentUId { get; }
    public Option<Urn> PluginUrn { get; }

    public string Name { get => _name; set => SetProperty(ref _name, value); }
    private string _name;

    public string DisplayName { get => _displayName; set => SetProperty(ref _displayName, value); }
    private string _displayName;

    public bool IsUnavailable { get => _isUnavailable; set => SetProperty(ref _isUnavailable, value); }
    private bool _isUnavailable;

    public ProjectTreeNodeMessage NodeMessage { get => _nodeMessage; set => SetProperty(ref _nodeMessage, value); }
    private ProjectTreeNodeMessage _nodeMessage = ProjectTreeNodeMessage.AsDefault();

    public ProjectTreeNodeMessage IconMessage { get => _iconMessage; set => SetProperty(ref _iconMessage, value); }
    private ProjectTreeNodeMessage _iconMessage = ProjectTreeNodeMessage.AsDefault();

    /// <summary>The "don't ask again" setting is kept per kind of node.</summary>
    public string ToConfirmationKey() => GetType().Name;

    public string ToDialogMessage() => string.Format(Properties.Resources.RemoveComponentConfirmation, Name);

    public virtual bool CanRemove() => true;
}
