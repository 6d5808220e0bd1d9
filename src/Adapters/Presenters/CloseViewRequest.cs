/*
 * Lets a presenter close its view with a result: the view registers one callback, and Execute
 * calls it, or does nothing when none is registered.
 */
using System;
using AgentModel;

namespace BrariTix.Infrastructure.Adapters.Presenters;

public sealed class CloseViewRequest<TResult>
{
    private Action<TResult>? _closeView;

    internal IDisposable Register(Action<TResult> closeView)
    {
        _closeView = closeView;
        return Disposable.Create(() => _closeView = null);
    }

    internal void Execute(TResult result) => _closeView?.Invoke(result);
}
