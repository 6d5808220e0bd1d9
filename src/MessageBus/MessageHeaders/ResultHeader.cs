/*
 * Reply plumbing for bus commands: a command carries a ResultHeader, and the handler answers
 * through its ResultChannel. The channel may be missing, so callers that require one say so.
 */
namespace MessageBus.MessageHeaders;

public interface IResultChannel<TResult>
{
    Task Send(TResult result);
}

public sealed class ResultHeader<TResult>
{
    public ResultHeader(IResultChannel<TResult>? resultChannel)
    {
        ResultChannel = resultChannel;
    }

    public IResultChannel<TResult>? ResultChannel { get; }
}
