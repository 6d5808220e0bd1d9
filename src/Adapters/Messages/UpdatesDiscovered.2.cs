/*
 * Has the same shape as ShowNotificationMessage, but every member is internal and Title is
 * nullable. The optional callback is wrapped in Option through an implicit conversion.
 */
using System;
using System.Threading.Tasks;
using FunctionalProgramming;

namespace BrariTix.Infrastructure.Adapters.Messages;

internal sealed class UpdatesDiscovered
{
	internal UpdatesDiscovered(string text, string? title = null, Func<Task>? onYes = null)
	{
		Title = title;
		Text = text;
		OnYes = onYes;
	}
	
	internal string? Title { get; }
	internal string Text { get; }
	internal Option<Func<Task>> OnYes { get; }
}
