/*
 * The title and text of a yes/no notification.
 */
namespace BrariTix.Infrastructure.Adapters.ViewModels;

public sealed class YesNoNotificationViewModel : ViewModelBase
{
    private string _title = string.Empty;
    private string _message = string.Empty;

    public string Title { get => _title; set => SetProperty(ref _title, value); }
    public string Message { get => _message; set => SetProperty(ref _message, value); }
}
