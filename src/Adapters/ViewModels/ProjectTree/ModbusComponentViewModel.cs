/*
 * A Modbus master or slave node; it holds its slave devices and interfaces, and its menu adds them.
 */
using System.Collections.Immutable;
using System.Collections.ObjectModel;
using UniformResourceName;

namespace BrariTix.Infrastructure.Adapters.ViewModels.ProjectTree;

/// <summary>
/// A Modbus node renamed in place: OriginalName reads and writes the base Name, while EditableName
/// holds the text being typed, starting from instanceName.
/// </summary>
public sealed class ModbusComponentViewModel : NewProjectTreeItemViewModel, IEditableNameViewModel, IComponentContainer
{
    public ModbusComponentViewModel(Guid uid, string instanceName, string displayName, Urn pluginUrn)
        : base(uid, instanceName, pluginUrn, displayName)
    {
        // Starts the edit text equal to Name, so the two agree until the user types.
        _editableName = instanceName;
    }

    /// <summary>
    /// Empty until set; the setter lets the menu be assigned after construction.
    /// </summary>
    public ImmutableArray<MenuItemViewModel> MenuItems { get; set; } = [];
    public ObservableCollection<ViewModelBase> Items { get; } = [];

    public string OriginalName { get => Name; set => Name = value; }
    public string? EditableName { get => _editableName; set => SetProperty(ref _editableName, value); }
    private string? _editableName;
    public bool IsEditing { get => _isEditing; set => SetProperty(ref _isEditing, value); }
    private bool _isEditing;
}
