/*
 * Extension method on Window that calls Activate first, then hands back Avalonia's ShowDialog task
 * without awaiting it.
 */
using System.Threading.Tasks;
using Avalonia.Controls;

namespace BrariTix.Infrastructure.Details.Views;

public static class DialogExtensions
{
	public static Task<TResult> ShowActivatedDialog<TResult>(this Window window, Window owner)
	{
		window.Activate();
		// The task completes with the value the window passes to Close.
		return window.ShowDialog<TResult>(owner);
	}
}
