/*
 * Backs a Modbus slave device node in the project tree and adds rename support. The text being
 * edited is kept apart from the committed name: EditableName holds the draft, while OriginalName
 * reads and writes the base Name.
 */
using System.Collections.Immutable;
using BrariTix.Infrastructure.Adapters.ViewModels.ProjectTree;
using UniformResourceName;


namespace BrariTix.Infrastructure.Adapters.ViewModels.ProjectTree.ModbusMaster;

internal sealed class SlaveDeviceViewModel : NewProjectTreeItemViewModel, IEditableNameViewModel
{
    public ImmutableArray<BrariTix.Infrastructure.Adapters.ViewModels.ProjectTree.MenuItemViewModel> MenuItems { get; set; }

    internal SlaveDeviceViewModel(
        Guid componentUId,
        string instanceName,
        string displayName,
        Urn pluginUrn
    ) : base(
        componentUId,
        instanceName,
        pluginUrn,
        displayName
    )
    {
        // The draft starts equal to the instance name, so opening the editor shows the current
        // name.
        _editableName = instanceName;
        // Starts empty so binding to the menu items never sees a default array.
        MenuItems = ImmutableArray<BrariTix.Infrastructure.Adapters.ViewModels.ProjectTree.MenuItemViewModel>.Empty;
    }

    public string OriginalName
    {
        get => Name;
        set => Name = value;
    }
    #region IEditableNameViewModel

    private bool _isEditing;

    private string _editableName;

    public string EditableName
    {
        get => _editableName;
        // Setting the draft never changes Name; only the OriginalName setter writes it.
        set => SetProperty(ref _editableName, value);
    }

    public bool IsEditing
    {
        get => _isEditing;
        set => SetProperty(ref _isEditing, value);
    }

    #endregion
}
