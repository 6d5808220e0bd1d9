/*
 * The task manager node: holds the tasks; its menu adds tasks.
 */
using System.Collections.Immutable;
using System.Collections.ObjectModel;
using UniformResourceName;

namespace BrariTix.Infrastructure.Adapters.ViewModels.ProjectTree;

/// <summary>
/// Uses instanceName as both Name and DisplayName, holds its tasks in Items, and has an empty menu
/// until one is assigned.
/// </summary>
public sealed class TaskManagerViewModel : NewProjectTreeItemViewModel, IComponentContainer
{
    public TaskManagerViewModel(Guid uid, string instanceName, Urn pluginUrn)
        : base(uid, instanceName, pluginUrn, instanceName)
    {
    }

    public ImmutableArray<MenuItemViewModel> MenuItems { get; set; } = [];
    public ObservableCollection<ViewModelBase> Items { get; } = [];

    /// <summary>
    /// Always false: the task manager cannot be deleted.
    /// </summary>
    public override bool CanRemove() => false;
}
