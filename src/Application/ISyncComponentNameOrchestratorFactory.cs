/*
 * Builds the scenario that renames a component's file after the name in the tree.
 */
using AgentModel.Contract;
using AgentModel.Messages;
using FunctionalProgramming;
using UniformResourceName;

namespace Application;

public interface ISyncComponentNameOrchestratorFactory
{
    IOrchestrator Create(SyncComponentNameContext context);
}

public sealed record SyncComponentNameContext(Guid ComponentUId, Urn PluginUrn, string Name, IAgent Presenter, CompletionHeader Header);
