/*
 * Project tree entry for the library manager, with a position, name and resource name that are all
 * set once at construction.
 */
using System.Collections.Immutable;
using UniformResourceName;

namespace BrariTix.Infrastructure.Adapters.ViewModels.ProjectTree
{
    public sealed class LibraryManagerViewModel : ViewModelBase, IOrderable, IRemovable
    {
        public int Order { get; }
        public string Name { get; }
        public Urn Urn { get; }
        public Guid ProjectComponentUId { get; } = Guid.NewGuid();

        public ImmutableArray<MenuItemViewModel> MenuItems { get; set; }

        public LibraryManagerViewModel(
            int order,
            string name,
            Urn urn)
        {
            Order = order;
            Name = name;
            Urn = urn;
        }

        /// <summary>
        /// Always false, so this entry always reports that it may not be removed.
        /// </summary>
        public bool CanRemove() => false;
    }
}
