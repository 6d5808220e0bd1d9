/*
 * Ties a registration's lifetime to a window. The registration runs when the window opens, and its
 * disposable is disposed when it closes.
 */
using Avalonia.Controls;
using EventHandler = System.EventHandler;
using System;

namespace BrariTix.Infrastructure.Adapters.Presenters;

public static class ViewRegistrationExtensions
{
	#region Methods

	public static void WhenOpened(this WindowBase window, Func<IDisposable> registration)
	{
		// Shared by both handlers and reset on close. A second Opened event before Closed throws
		// InvalidOperationException.
		IDisposable? unregistrator = null;
		window.Opened += (sender, e) =>
		{
			if (unregistrator is not null)
			{
				throw new InvalidOperationException();
			}
			unregistrator = registration();
		};

		window.Closed += (sender, e) =>
		{
			unregistrator?.Dispose();
			unregistrator = null;
		};
	}

	#endregion
}
