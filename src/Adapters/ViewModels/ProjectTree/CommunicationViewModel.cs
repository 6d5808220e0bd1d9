/*
 * The communications folder of a device: holds Modbus, TCP server and UART nodes; its menu adds
 * them.
 */
using System.Collections.Immutable;
using System.Collections.ObjectModel;
using FunctionalProgramming;

namespace BrariTix.Infrastructure.Adapters.ViewModels.ProjectTree;

public sealed class CommunicationViewModel : NewProjectTreeItemViewModel, IComponentContainer
{
    public CommunicationViewModel(Guid uid, string name, ImmutableArray<MenuItemViewModel> menuItems)
        : base(uid, name, Prelude.None, name)
    {
        MenuItems = menuItems;
    }

    public ImmutableArray<MenuItemViewModel> MenuItems { get; set; }
    public ObservableCollection<ViewModelBase> Items { get; } = [];

    public override bool CanRemove() => false;
}
