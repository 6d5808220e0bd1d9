/*
 * Builds the scenario that renames a component of the project.
 */
using AgentModel.Contract;
using AgentModel.Messages;
using FunctionalProgramming;
using UniformResourceName;

namespace Application;

public interface IRenameComponentOrchestratorFactory
{
    IOrchestrator Create(RenameComponentContext context);
}

public sealed record RenameComponentContext(Guid ComponentUId, Urn PluginUrn, string NewName, CompletionHeader Header, IAgent Presenter);
