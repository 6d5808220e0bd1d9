/*
 * Builds the scenario that adds a component under a container of the project tree: it asks the
 * tree for a placeholder, then waits for CommitAdding or CancelAdding.
 */
using AgentModel.Contract;
using AgentModel.Messages;
using UniformResourceName;

namespace Application.AddNewComponentSaga;

public interface IAddNewComponentOrchestratorFactory
{
    IOrchestrator Create(AddNewComponentContext context);
}

public sealed record AddNewComponentContext(IAgent Presenter, CompletionHeader Header, Guid ParentComponentUId,
    string TemplateName = "", Urn? PluginUrn = null);

public sealed record CommitAdding;

public sealed record CancelAdding;
