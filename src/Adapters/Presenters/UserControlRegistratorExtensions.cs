/*
 * Ties a registration's lifetime to a UserControl's presence in the visual tree. The registration
 * runs on attach, and its disposable is disposed on detach.
 */
using System;
using AgentModel;
using Avalonia.Controls;

namespace BrariTix.Infrastructure.Adapters.Presenters;

public static class UserControlRegistratorExtensions
{
	#region Methods

	public static void WhenOpened(this UserControl control, Func<IDisposable> registration)
	{
		// Captured by both handlers, so each WhenOpened call keeps its own token. A second attach
		// before a detach throws.
		IDisposable? unregistrator = null;
		control.AttachedToVisualTree += (sender, e) =>
		{
			if (unregistrator is not null)
			{
				throw new InvalidOperationException();
			}
			unregistrator = registration();
		};

		control.DetachedFromVisualTree += (sender, e) =>
		{
			unregistrator?.Dispose();
			unregistrator = null;
		};
	}

	#endregion
}
