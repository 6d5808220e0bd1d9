/*
 * A task node: holds the links to the programs it runs; in online mode it shows whether it runs
 * or is paused.
 */
using System.Collections.Immutable;
using System.Collections.ObjectModel;
using UniformResourceName;

namespace BrariTix.Infrastructure.Adapters.ViewModels.ProjectTree;

/// <summary>
/// A task node: renamed in place like the other editable nodes, a drop target for program links,
/// and the holder of those links in Items.
/// </summary>
public sealed class TaskViewModel : NewProjectTreeItemViewModel, IComponentContainer, IEditableNameViewModel, IProjectTreeDroppableNode
{
    public TaskViewModel(Guid uniqueId, string name, string displayName, Urn pluginUrn)
        : base(uniqueId, name, pluginUrn, displayName)
    {
        // Edit text starts as the task name, matching OriginalName.
        _editableName = name;
    }

    public ImmutableArray<MenuItemViewModel> MenuItems { get; set; } = [];

    /// <summary>
    /// Unlike the other containers, Items can be replaced as a whole, and the swap notifies the
    /// view so a bound tree picks up the new collection.
    /// </summary>
    public ObservableCollection<ViewModelBase> Items { get => _items; set => SetProperty(ref _items, value); }
    private ObservableCollection<ViewModelBase> _items = [];

    public bool IsRunning { get => _isRunning; set => SetProperty(ref _isRunning, value); }
    private bool _isRunning;

    /// <summary>
    /// Kept apart from IsRunning; the two flags are independent and neither changes the other.
    /// </summary>
    public bool IsLinkedProgramSuspended { get => _isLinkedProgramSuspended; set => SetProperty(ref _isLinkedProgramSuspended, value); }
    private bool _isLinkedProgramSuspended;

    public string OriginalName { get => Name; set => Name = value; }
    public string? EditableName { get => _editableName; set => SetProperty(ref _editableName, value); }
    private string? _editableName;
    public bool IsEditing { get => _isEditing; set => SetProperty(ref _isEditing, value); }
    private bool _isEditing;
}
