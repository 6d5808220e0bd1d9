/*
 * Builds the scenario that links programs to a task: after the program selection dialog, or for
 * one program dropped on the task.
 */
using AgentModel.Contract;
using AgentModel.Messages;

namespace Application.LinkProgramToTaskSaga;

public interface ILinkProgramToTaskOrchestratorFactory
{
    IOrchestrator CreateWithProgramSelection(LinkProgramToTaskContext context, string taskName);
    IOrchestrator CreateForLinkByDragAndDrop(LinkProgramToTaskContext context, string programInstanceName);
}

public sealed record LinkProgramToTaskContext(CompletionHeader Header, IAgent Presenter, Guid TaskComponentUId, int Order);
