/*
 * What the confirmation dialog shows and returns: the question, the "don't ask again" box and the
 * answer.
 */
namespace BrariTix.Infrastructure.Adapters.ViewModels;

public sealed class ConfirmActionViewModel : ViewModelBase
{
    public string Message { get => _message; set => SetProperty(ref _message, value); }
    private string _message = string.Empty;

    public bool IsNotNeedConfirmation { get => _isNotNeedConfirmation; set => SetProperty(ref _isNotNeedConfirmation, value); }
    private bool _isNotNeedConfirmation;

    public bool DialogResult { get; set; }
}
