/*
 * Creates the scenario that creates a new project.
 */
namespace Application;

public interface ICreateProjectOrchestratorFactory
{
    IOrchestrator Create(CreateProjectContext context);
}
