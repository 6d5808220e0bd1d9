/*
 * The POU folder node: holds the programs, functions and function blocks; its menu adds them.
 */
using System.Collections.Immutable;
using System.Collections.ObjectModel;
using FunctionalProgramming;

namespace BrariTix.Infrastructure.Adapters.ViewModels.ProjectTree;

public sealed class PouViewModel : NewProjectTreeItemViewModel, IComponentContainer
{
    public PouViewModel(Guid uid, string text, ImmutableArray<MenuItemViewModel> menuItems)
        : base(uid, text, Prelude.None, text)
    {
        MenuItems = menuItems;
    }

    public ImmutableArray<MenuItemViewModel> MenuItems { get; set; }
    public ObservableCollection<ViewModelBase> Items { get; } = [];

    public override bool CanRemove() => false;
}
