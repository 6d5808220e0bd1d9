/* Stop that also tells the sender when the server has been stopped. */
namespace LanguageServerProxy.Messages;

public sealed class StopV2(Action onStopped) : Stop
{
    public Action OnStopped { get; } = onStopped;
}
