/*
 * A program node under the POU folder; it can be dragged onto a task to link it.
 */
using UniformResourceName;

namespace BrariTix.Infrastructure.Adapters.ViewModels.ProjectTree;

public sealed class ProgramViewModel : PouComponentViewModel, IProjectTreeDraggableItem
{
    internal ProgramViewModel(Guid componentUId, string name, string displayName, Urn pluginUrn, string instanceName)
        : base(componentUId, name, displayName, pluginUrn, instanceName)
    {
    }

    public bool IsLinkedToTask { get => _isLinkedToTask; set => SetProperty(ref _isLinkedToTask, value); }
    private bool _isLinkedToTask;

    public string GhostItemName => Name;
}
