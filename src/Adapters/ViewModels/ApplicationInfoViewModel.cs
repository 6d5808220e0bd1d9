/*
 * Holds the about-screen data: one optional main application entry, which raises change
 * notification when it is replaced, plus three lists of components.
 */
using Application.BoundaryObjects;
using System.Collections.ObjectModel;

namespace BrariTix.Infrastructure.Adapters.ViewModels
{
    public sealed class ApplicationInfoViewModel : ViewModelBase
    {
        private ApplicationComponentData? _application;
        public ApplicationComponentData? Application
        {
            get => _application;
            set => SetProperty(ref _application, value);
        }

        /// <summary>
        /// The lists are get-only, so callers fill or clear them in place, and the collection
        /// instances never change.
        /// </summary>
        public ObservableCollection<ApplicationComponentData> Plugins { get; } = new();
        public ObservableCollection<ApplicationComponentData> Extensions { get; } = new();
        public ObservableCollection<ApplicationComponentData> BuildComponents { get; } = new();
    }
}
