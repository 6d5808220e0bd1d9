/*
 * A TCP server node of a device's communications.
 */
using System.Collections.Immutable;
using UniformResourceName;

namespace BrariTix.Infrastructure.Adapters.ViewModels.ProjectTree;

/// <summary>
/// A TCP server node with in-place renaming: OriginalName writes straight through to the base Name,
/// and EditableName holds the typed text.
/// </summary>
public sealed class TcpServerViewModel : NewProjectTreeItemViewModel, IEditableNameViewModel
{
    public TcpServerViewModel(Guid uid, string instanceName, string displayName, Urn pluginUrn)
        : base(uid, instanceName, pluginUrn, displayName)
    {
        // The edit text starts equal to instanceName, the same value the base stores as Name.
        _editableName = instanceName;
    }

    /// <summary>
    /// Empty until assigned.
    /// </summary>
    public ImmutableArray<MenuItemViewModel> MenuItems { get; set; } = [];

    public string OriginalName { get => Name; set => Name = value; }
    public string? EditableName { get => _editableName; set => SetProperty(ref _editableName, value); }
    private string? _editableName;
    public bool IsEditing { get => _isEditing; set => SetProperty(ref _isEditing, value); }
    private bool _isEditing;
}
