/*
 * A started back-end scenario (open or create a project, remove all breakpoints).
 */
namespace Application;

public interface IOrchestrator
{
    Task Start();
}
