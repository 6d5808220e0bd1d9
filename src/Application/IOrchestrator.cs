/*
 * A started back-end scenario (open or create a project, a change to the project tree, removing all
 * breakpoints).
 */
namespace Application;

public interface IOrchestrator
{
    Task Start();
}
