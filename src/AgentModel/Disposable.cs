/*
 * Creates IDisposable handles from an action; the first Dispose runs the action, later ones do
 * nothing.
 */
namespace AgentModel;

public static class Disposable
{
    public static IDisposable Create(Action dispose) => new ActionDisposable(dispose);

    private sealed class ActionDisposable(Action dispose) : IDisposable
    {
        private Action? _dispose = dispose;

        public void Dispose() => Interlocked.Exchange(ref _dispose, null)?.Invoke();
    }
}
