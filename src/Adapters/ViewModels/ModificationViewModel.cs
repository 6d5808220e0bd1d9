/*
 * Immutable pair of an identifier and a display label for one available modification, both fixed
 * at construction.
 */
namespace BrariTix.Infrastructure.Adapters.ViewModels
{
    public class ModificationViewModel : ViewModelBase
    {
        public string Id { get; }

        public string DisplayName { get; }

        public ModificationViewModel(string id, string displayName)
        {
            Id = id;
            DisplayName = displayName;
        }
    }
}
