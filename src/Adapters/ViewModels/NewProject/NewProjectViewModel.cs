/*
 * The new-project wizard: its two pages and the page on show.
 */
namespace BrariTix.Infrastructure.Adapters.ViewModels.NewProject;

public sealed class NewProjectViewModel : ViewModelBase
{
    private object? _currentView;
    private IReadOnlyList<object> _views = [];

    public NewProjectViewModel(IEnumerable<DeviceTargetViewModel> targets, IEnumerable<ModificationViewModel> modifications,
                               string path, string authorName, string projectName, string authorShortName)
    {
        // Path and project name are joined as they are, with no separator added: "/projects/" and
        // "Demo" give "/projects/Demo".
        SettingsPageViewModel = new NewProjectSettingsViewModel(path + projectName, projectName, authorName);
        DeviceParametersPageViewModel = new NewProjectDeviceParametersViewModel(targets);
    }

    public NewProjectSettingsViewModel SettingsPageViewModel { get; }
    public NewProjectDeviceParametersViewModel DeviceParametersPageViewModel { get; }

    public IReadOnlyList<object> Views
    {
        get => _views;
        set
        {
            SetProperty(ref _views, value);
            // Only fills CurrentView while it is null, so the first list shows its first page and
            // later lists keep the current page; an empty list leaves it null.
            CurrentView ??= value.FirstOrDefault();
        }
    }

    public object? CurrentView { get => _currentView; set => SetProperty(ref _currentView, value); }
}
