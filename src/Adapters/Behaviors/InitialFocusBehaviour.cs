/*
 * Focuses the attached control once it has loaded; the Loaded subscription is made only if the
 * behavior is enabled at attach time, and the handler skips controls already focused.
 */
using System;
using Avalonia.Controls;
using Avalonia.Xaml.Interactivity;

namespace BrariTix.Infrastructure.Adapters.Behaviors;

internal class InitialFocusBehaviour : Behavior<Control>
{
    protected override void OnAttached()
    {
        base.OnAttached();
        if (AssociatedObject is not null && IsEnabled)
        {
            AssociatedObject.Loaded += OnLoaded;
        }
    }

    protected override void OnDetaching()
    {
        base.OnDetaching();
        // Unsubscribes only under the same enabled check as the subscription, so a toggled
        // IsEnabled can leave them mismatched.
        if (AssociatedObject is not null && IsEnabled)
        {
            AssociatedObject.Loaded -= OnLoaded;
        }
    }

    private void OnLoaded(object? sender, EventArgs e)
    {
        if (AssociatedObject is null) return;
        if (IsEnabled == false) return;
        if (AssociatedObject.IsFocused == false)
        {
            AssociatedObject.Focus();
        }
    }
}
