/*
 * Drives a yes/no confirmation dialog: either answer is stored in the view model's DialogResult,
 * and the view model is then handed to the closing callback.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using BrariTix.Infrastructure.Adapters.ViewModels;

namespace BrariTix.Infrastructure.Adapters.Presenters;

public sealed class ConfirmActionPresenter : ObservableObject
{
    public ConfirmActionViewModel ViewModel { get; }

    public CloseViewRequest<ConfirmActionViewModel> CloseViewCommand { get; }

    public ConfirmActionPresenter(ConfirmActionViewModel viewModel)
    {
        ViewModel = viewModel;
        CloseViewCommand = new CloseViewRequest<ConfirmActionViewModel>();
    }

    public void HandleYes() => HandleClose(true);

    public void HandleNo() => HandleClose(false);

    private void HandleClose(bool result)
    {
        // Set before closing so that the receiver reads the answer from the view model it is
        // given.
        ViewModel.DialogResult = result;
        CloseViewCommand.Execute(ViewModel);
    }
}
