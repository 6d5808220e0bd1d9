/*
 * Wraps the device-parameters page view model in a dock Tool, so the new-project dialog can list
 * it as one of its switchable views.
 */
using BrariTix.Infrastructure.Adapters.ViewModels.NewProject;

namespace BrariTix.Infrastructure.Adapters.Presenters;

public class NewProjectDeviceParametersPresenter(NewProjectDeviceParametersViewModel viewModel) : Dock.Model.Mvvm.Controls.Tool
{
    /// <summary>
    ///     Ссылка на <see cref="NewProjectDeviceParametersViewModel" />.
    /// </summary>
    public NewProjectDeviceParametersViewModel ViewModel { get; } = viewModel;
}
