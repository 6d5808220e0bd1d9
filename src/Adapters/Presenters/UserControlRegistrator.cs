/*
 * Lets a view register the single action that displays notifications of type TInput, and ties that
 * registration to the control's time in the visual tree. Show does nothing while no action is
 * registered.
 */
using System;
using Avalonia.Controls;
using AgentModel;

namespace BrariTix.Infrastructure.Adapters.Presenters;

public sealed class UserControlRegistrator<TInput>
{
    #region Public methods

    public IDisposable Register(Action<TInput> showAction)
    {
        // Only one action may be registered at a time. A second Register before the first is
        // disposed throws.
        if (_action is not null)
            throw new InvalidOperationException();

        _action = showAction;

        return Disposable.Create(() =>
        {
            _action = null;
        });
    }

    public void Show(TInput notification)
    {
        _action?.Invoke(notification);
    }

    #endregion

    #region Private fields

    private Action<TInput>? _action;

    #endregion
}

public static class UserControlRegistratorExtensions
{
    public static void WhenOpened(this UserControl control, Func<IDisposable> registration)
    {
        IDisposable? disposable = null;

        control.AttachedToVisualTree += (sender, e) =>
        {
            // An attach without a detach in between throws, because the previous registration is
            // still live.
            if (disposable is not null)
                throw new InvalidOperationException();

            disposable = registration.Invoke();
        };

        control.DetachedFromVisualTree += (sender, e) =>
        {
            // Disposing clears the action, so Show is a no-op until the control is attached again.
            disposable?.Dispose();
            disposable = null;
        };
    }
}
