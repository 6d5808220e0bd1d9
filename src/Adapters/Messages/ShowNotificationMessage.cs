/*
 * Carries a notification's text, an optional title and an optional async yes-callback, with the
 * callback wrapped in an Option.
 */
using System;
using System.Threading.Tasks;
using FunctionalProgramming;

namespace BrariTix.Infrastructure.Adapters.Messages;

internal class ShowNotificationMessage
{
  public string Title { get; }
  public string Text { get; }
  public Option<Func<Task>> OnYes { get; }

  internal ShowNotificationMessage(string text, string title = null, Func<Task> onYes = null)
  {
    Text = text;
    OnYes = onYes;
    Title = title;
  }
}
