/*
 * Gives the attached control keyboard focus once it has loaded. It subscribes to Loaded on attach
 * and unsubscribes on detach, and both steps and the handler itself are skipped while the behavior
 * is disabled.
 */
using Avalonia.Controls;
using Avalonia.Xaml.Interactivity;

namespace BrariTix.Infrastructure.Details.Behaviors;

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
        if (AssociatedObject is not null && IsEnabled)
        {
            AssociatedObject.Loaded -= OnLoaded;
        }
    }

    private void OnLoaded(object? sender, EventArgs e)
    {
        if (AssociatedObject is null)
        {
            return;
        }

        if (!IsEnabled)
        {
            return;
        }

        // Focus is requested only when the control does not already hold it.
        if (!AssociatedObject.IsFocused)
        {
            AssociatedObject.Focus();
        }
    }
}
