/*
 * Builds the scenario that imports a tag map for a Modbus slave device from a configurator device.
 */
using AgentModel.Contract;
using AgentModel.Messages;
using FunctionalProgramming;
using UniformResourceName;

namespace Application;

public interface IImportTagsOrchestratorFactory
{
    IOrchestrator Create(ImportTagsContext context);
}

public sealed record ImportTagsContext(IAgent Presenter, Guid ComponentUId, Urn PluginUrn, CompletionHeader Header);
