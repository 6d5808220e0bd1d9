/*
 * Bundles an asynchronous yes command, a new view model, a notification type and an expiration for
 * a yes/no notification.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Avalonia.Controls.Notifications;
using CommunityToolkit.Mvvm.Input;
using BrariTix.Infrastructure.Adapters.ViewModels;

namespace BrariTix.Infrastructure.Adapters.Presenters;

public class YesNoNotificationPresenter
{
	public YesNoNotificationPresenter(Func<Task> onYes, NotificationType notificationType = NotificationType.Information, TimeSpan expiration = default)
	{
		NotificationType = notificationType;
		// A zero expiration, which is also the default, becomes five seconds. For example,
		// omitting the argument gives 00:00:05, while 10 seconds passes through unchanged.
		Expiration = expiration == TimeSpan.Zero ? TimeSpan.FromSeconds(5) : expiration;
		ViewModel = new YesNoNotificationViewModel();
		// AsyncRelayCommand wraps onYes, so the callback runs when the command executes.
		YesCommand = new AsyncRelayCommand(onYes);
	}

	public ICommand YesCommand { get; }
	public YesNoNotificationViewModel ViewModel { get; }
	public TimeSpan Expiration { get; }
	public NotificationType NotificationType { get; }
}
