/*
 * Builds the scenario that renames a component after its file name; AllNames are the names already in the project.
 */
using AgentModel.Contract;
using AgentModel.Messages;
using FunctionalProgramming;
using UniformResourceName;

namespace Application;

public interface IChangeFileNameByComponentNameServiceFactory
{
    IOrchestrator Create(ChangeFileNameContext context);
}

public sealed record ChangeFileNameContext(Guid ComponentUId, Urn PluginUrn, string InstanceName, FList<string> AllNames, CompletionHeader Header);
