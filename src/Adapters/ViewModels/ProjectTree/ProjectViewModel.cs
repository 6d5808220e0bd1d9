/*
 * The root of the project tree: its top nodes and whether the program is in online mode.
 */
using System.Collections.ObjectModel;

namespace BrariTix.Infrastructure.Adapters.ViewModels.ProjectTree;

public sealed class ProjectViewModel : ViewModelBase, IComponentContainer
{
    public ProjectViewModel(string title)
    {
        Title = title;
    }

    public string Title { get; }
    public ObservableCollection<ViewModelBase> Items { get; } = [];

    public bool IsOnlineModeEnabled { get => _isOnlineModeEnabled; set => SetProperty(ref _isOnlineModeEnabled, value); }
    private bool _isOnlineModeEnabled;
}
