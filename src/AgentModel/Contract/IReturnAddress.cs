/*
 * Builds reply addresses for commands sent over the message bus. A single-message channel runs
 * its handler for the first reply only; a header carries such a channel inside a command.
 */
using MessageBus.MessageHeaders;

namespace AgentModel.Contract;

public interface IReturnAddress
{
    IResultChannel<TResult> CreateSingleMessageChannel<TResult>(Func<TResult, Task> handler);

    ResultHeader<TResult> CreateHeader<TResult>(IResultChannel<TResult> channel);
}
