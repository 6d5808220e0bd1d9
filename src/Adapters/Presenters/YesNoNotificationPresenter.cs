/*
 * Bundles what a yes/no notification needs: its type, how long it stays, a fresh view model, and
 * an async command that runs the given callback on yes.
 */
using System;
using System.Threading.Tasks;
using Avalonia.Controls.Notifications;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using BrariTix.Infrastructure.Adapters.ViewModels;

namespace BrariTix.Infrastructure.Adapters.Presenters;

public class YesNoNotificationPresenter
{
  public ICommand YesCommand { get; }
  public YesNoNotificationViewModel ViewModel { get; }
  public TimeSpan Expiration { get; }
  public NotificationType NotificationType { get; }

  public YesNoNotificationPresenter(Func<Task> onYes, NotificationType notificationType = default,
    TimeSpan expiration = default)
  {
    NotificationType = notificationType;
    // An omitted or zero expiration falls back to five seconds.
    Expiration = expiration == TimeSpan.Zero
      ? TimeSpan.FromSeconds(5)
      : expiration;

    ViewModel = new YesNoNotificationViewModel();
    YesCommand = new AsyncRelayCommand(onYes);
  }
}
