/*
 * An immutable notification message holding text, an optional title and an optional asynchronous
 * callback. The callback is wrapped in Option through an implicit conversion.
 */
using System;
using System.Threading.Tasks;
using FunctionalProgramming;

namespace BrariTix.Infrastructure.Adapters.Messages;

internal class ShowNotificationMessage
{
	internal ShowNotificationMessage(string text, string? title = null, Func<Task>? onYes = null)
	{
		Text = text;
		OnYes = onYes;
		Title = title;
	}

	public string Title { get; }
	public string Text { get; }
	public Option<Func<Task>> OnYes { get; }
}
