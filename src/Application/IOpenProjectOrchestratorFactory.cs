/*
 * Creates the scenario that opens a project file.
 */
namespace Application;

public interface IOpenProjectOrchestratorFactory
{
    IOrchestrator Create(OpenProjectContext context);
}
