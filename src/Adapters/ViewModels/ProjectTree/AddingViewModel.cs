/*
 * The placeholder of a component being added: it sits in edit mode under its parent until the
 * new name is committed or the adding is cancelled.
 */
namespace BrariTix.Infrastructure.Adapters.ViewModels.ProjectTree;

public sealed class AddingViewModel : ViewModelBase, IEditableNameViewModel
{
    public AddingViewModel(Guid uid, string name, bool isEditing, string displayName, string targetComponentId)
    {
        ProjectComponentUId = uid;
        _originalName = name;
        _editableName = name;
        _isEditing = isEditing;
        DisplayName = displayName;
        TargetComponentId = targetComponentId;
    }

    public Guid ProjectComponentUId { get; }
    public string DisplayName { get; }
    public string TargetComponentId { get; }

    public string OriginalName { get => _originalName; set => SetProperty(ref _originalName, value); }
    private string _originalName;
    public string? EditableName { get => _editableName; set => SetProperty(ref _editableName, value); }
    private string? _editableName;
    public bool IsEditing { get => _isEditing; set => SetProperty(ref _isEditing, value); }
    private bool _isEditing;
}
