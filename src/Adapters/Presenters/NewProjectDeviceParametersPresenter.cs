/*
 * Wraps the device parameters page view model in a Dock tool so the wizard can host it as one of
 * its pages.
 */
using BrariTix.Infrastructure.Adapters.ViewModels.NewProject;

namespace BrariTix.Infrastructure.Adapters.Presenters;

public class NewProjectDeviceParametersPresenter(NewProjectDeviceParametersViewModel viewModel)
: Dock.Model.Mvvm.Controls.Tool
{
    public NewProjectDeviceParametersViewModel ViewModel { get; } = viewModel;
}
