/*
 * Runs user scenarios one at a time. Forward queues a scenario; it starts once the scenario
 * before it has confirmed its end through CompletionHeader.Complete. The returned task ends when
 * the scenario is queued. The ids name the components the scenario touches.
 */
using System.Collections.Immutable;
using AgentModel.Messages;

namespace AgentModel.Contract;

public interface IMessageDispatcherWithConfirmation
{
    Task Forward(Func<CompletionHeader, Task> scenario, ImmutableArray<Guid> touchedComponentIds = default);
}
